/*
 * Declares image loading and resizing, saving, and orientation fixes over a bitmap type B.
 */
namespace Eldavel.Mobile.Shared.Image
{
    public interface IImageProcessor<B>
    {
        void LoadAndResizeBitmap(string fileName);
        void SaveImage(B bitmap, string fileName);
        B SetImageOrientation(B thumbnail, string orientation);
    }
}
