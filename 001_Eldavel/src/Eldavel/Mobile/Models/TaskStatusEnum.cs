/*
 * Numbers task progress from NotStarted (0) to CompletedWithNoAccess (3).
 */
namespace Eldavel.Mobile.Models
{
    public enum TaskStatusEnum
    {
        NotStarted = 0,
        Process = 1,
        Completed = 2,
        CompletedWithNoAccess = 3
    }
}
