namespace Eldavel.Mobile.Shared.Models.AssetAuditor
{
    public class DownloadAssetAuditorItems
    {
    }
}
