/*
 * Declares one call that hides the on-screen keyboard.
 */
namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
