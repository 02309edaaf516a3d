namespace AuthSystem.Manager
{
    /// <summary>
    /// The AuthSystem REST API's base address and bearer key, set from the "DBConn" settings at start.
    /// </summary>
    public static class DBConn
    {
        public static string HttpString { get; set; }
        public static string ApiKeyString { get; set; }
    }
}
