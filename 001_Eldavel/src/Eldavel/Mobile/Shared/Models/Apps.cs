/*
 * Numbers the app kinds: Legionella 2, AssetAuditor 4, TaskManager 5, IncidentManager 6.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public enum Apps
    {
        Legionella = 2,
        AssetAuditor = 4,
        TaskManager = 5,
        IncidentManager = 6
    }
}
