namespace Eldavel.Mobile.Shared.Models
{
    /// <summary>
    /// File and folder names of an app, read by AppSettings.Initialize.
    /// </summary>
    public class AppConfig
    {
        public Apps App { get; set; }
        public string DbName { get; set; }
        public string DbPath { get; set; }
        public string BackupFolderName { get; set; }
        public string LoggerFolderName { get; set; }
        public string PictureDirectoryName { get; set; }
        public string BackUpFileName { get; set; }
        public string BackUpPicFileName { get; set; }
    }
}
