/*
 * Declares a control's validity check and its read-only switch.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public interface ICustomControl
    {
        bool IsValidate { get; }
        bool ReadOnly { get; set; }
    }
}
