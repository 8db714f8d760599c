namespace Eldavel.Mobile.Shared.Environment
{
    /// <summary>
    /// The app's API and identity settings, handed to AppSettings.AppSpecificConfig at start.
    /// </summary>
    public class ApplicationConfig
    {
        public string ApiKey { get; set; }
        public string ApiUrl { get; set; }
        public string FileViewerUrl { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public EnvironmentName EnvName { get; set; }
        public string DeviceName { get; set; }
    }
}
