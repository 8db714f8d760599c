/*
 * Shows one photo and offers to delete it. The constructor adds this instance's GetPhoto to the
 * static GetImageAction delegate. When that delegate is invoked with an EntityPhoto, GetPhoto
 * loads the image into the bindable Image property, records the photo's ID and name in static
 * properties, and removes itself from the delegate. Editing and deleting depend on the status ID
 * of the static ReportsPageViewModel.IncidentReporting, so that object must be set before
 * construction.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    public class PhotoViewPageViewModel:BaseViewModel
    {
        #region Fields
        private ImageSource _image;
        private bool _isFieldEnabled;
        #endregion

        #region Properties

        public ICommand DeleteCommand { get; set; }
        
        /// <summary>
        /// Static, so it is shared by every instance and holds whatever GetPhoto stored last.
        /// </summary>
        public static int PhotoID { get; set; }

        public static string PhotoName { get; set; }

        public bool IsFieldEnabled
        {
            get => _isFieldEnabled;
            set
            {
                if (_isFieldEnabled==value)
                    return;
                _isFieldEnabled = value;
                OnPropertyChanged(nameof(IsFieldEnabled));
            }
        }

        /// <summary>
        /// Multicast: each constructed instance that has not yet received a photo has its own
        /// GetPhoto subscribed here.
        /// </summary>
        public static Action<EntityPhoto> GetImageAction { get; set; }

        public ImageSource Image {
            get => _image;
            set
            {
                if (_image == value)
                    return;
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }
        #endregion

        #region Constructor

        public PhotoViewPageViewModel()
        {
            // Delegate.Combine with a null first argument returns the new delegate, so the first
            // subscription works when nothing is attached yet.
            GetImageAction = (Action<EntityPhoto>)Delegate.Combine(GetImageAction, new Action<EntityPhoto>(GetPhoto));
            DeleteCommand = new Command(OnDeleteClicked);
            // Only a status of exactly 2 disables the fields. Any other value, including values
            // above 2, leaves them enabled.
            if (ReportsPageViewModel.IncidentReporting.IncidentStatusID == 2)
            {
                IsFieldEnabled = false;
            }
            else
            {
                IsFieldEnabled = true;
            }
        }

        #endregion

        #region Private Methods

        private async void OnDeleteClicked(object obj)
        {
            try
            {
                // Unlike the constructor's check, this one refuses deletion for every status of 2
                // or higher.
                if (ReportsPageViewModel.IncidentReporting.IncidentStatusID < 2)
                {
                    await Alert.ShowConfirmationAlertAsync("Delete Photo", "Do you want delete the photo?", AddPhotoViewModel.RemovePhotoAction, false, "YES", "NO");
                }
                else
                {
                    await Alert.ShowAlertAsync("Delete Photo", "Cannot delete the photo.", "OK");

                }
            }
            catch (Exception exception)
            {
                // The method is async void, so an exception that escaped here would not reach any
                // caller. It is logged instead.
                Logger.LogException(nameof(PhotoViewPageViewModel), nameof(OnDeleteClicked), exception.Message, exception, exception.StackTrace, true, false);
            }
        }

        private async void GetPhoto(EntityPhoto photo)
        {
            // On Android the result is handled as a stream; on other platforms it is handled as a
            // file path string.
            var pictureData = await DependencyService.Get<IFileSystem>().GetImageBytesAsync(photo.ImageFileName, string.Empty, true, true);
            if (Device.RuntimePlatform==Device.Android)
            {
                var stream = pictureData as System.IO.Stream;
                // Rewinds the returned stream and keeps its bytes; each load of the image reads a
                // fresh stream over them, as the image source disposes the one it read.
                stream.Position = 0;
                var bytes = new System.IO.MemoryStream();
                stream.CopyTo(bytes);
                Image = ImageSource.FromStream(() => new System.IO.MemoryStream(bytes.ToArray()));
            }
            else
            {
                Image = ImageSource.FromFile(pictureData as string);
            }
            PhotoID = photo.PhotoID;
            PhotoName = photo.ImageFileName;
            // Delegate.Remove matches both the target and the method, so only this instance's
            // handler is detached and other instances stay subscribed.
            GetImageAction = (Action<EntityPhoto>)Delegate.Remove(GetImageAction, new Action<EntityPhoto>(GetPhoto));
        }
        #endregion
    }
}
