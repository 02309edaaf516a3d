namespace AuthSystem.Models
{
    /// <summary>
    /// The "AppSettings" section of appsettings.json, injected into every component as IOptions.
    /// </summary>
    public class AppSettings
    {
    }
}
