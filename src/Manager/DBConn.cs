namespace AuthSystem.Manager
{
    /// <summary>
    /// The AuthSystem REST API's base address and bearer key, set from the "DBConn" settings at start.
    /// </summary>
    public static class DBConn
    {
        public static string HttpString { get; set; }
        public static string ApiKeyString { get; set; }

        /// <summary>
        /// Posts to the API. A network error comes back as an unavailable-service answer, so the
        /// callers take it as a failed call.
        /// </summary>
        public static async Task<HttpResponseMessage> PostAsync(HttpClient client, string url, HttpContent content)
        {
            try
            {
                return await client.PostAsync(url, content);
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine("API Error: " + ex.Message);
                return new HttpResponseMessage(System.Net.HttpStatusCode.ServiceUnavailable);
            }
        }
    }
}
