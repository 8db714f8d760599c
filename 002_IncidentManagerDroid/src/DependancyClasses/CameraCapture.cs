/*
 * Callers can ask IsCameraAvailable before TakePhotoAsync, which captures through MediaPicker and
 * copies the result into the pictures folder. A cancelled capture ends the call without writing a
 * file or sending any message.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared;
using IncidentManager.DependancyInterfaces;
using IncidentManager.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.CameraCapture))]
namespace IncidentManager.Droid.DependancyClasses
{
    /// <summary>
    /// Takes a picture with the camera into the pictures folder and hands its file name to the
    /// photo page through MessagingCenter (AddPhotoViewModel.PHOTOCAPTURED).
    /// </summary>
    public class CameraCapture : ICameraCapture
    {
        public bool IsCameraAvailable()
        {
            return MediaPicker.IsCaptureSupported;
        }

        public async Task TakePhotoAsync()
        {
            var photo = await MediaPicker.CapturePhotoAsync();
            // A null photo means the capture was cancelled.
            if (photo == null)
            {
                return;
            }

            // The name is the local time down to the millisecond, 17 digits, then .jpg.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
            using (var source = await photo.OpenReadAsync())
            using (var target = File.Create(Path.Combine(AppSettings.PicturesPath, fileName)))
            {
                await source.CopyToAsync(target);
            }
            // Sent only after both streams are closed, so a subscriber finds the whole file under
            // that name.
            MessagingCenter.Send<ICameraCapture, string>(this, AddPhotoViewModel.PHOTOCAPTURED, fileName);
        }
    }
}
