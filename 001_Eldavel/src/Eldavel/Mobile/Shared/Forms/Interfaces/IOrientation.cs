/*
 * Declares one call that locks the screen to portrait.
 */
namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface IOrientation
    {
        void ForceToPortrait();
    }
}
