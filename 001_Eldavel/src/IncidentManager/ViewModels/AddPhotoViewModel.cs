using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.DependancyInterfaces;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// One cell of the photo grid: the stored row and what the cell shows (the thumbnail, or the
    /// picture itself while no thumbnail exists).
    /// </summary>
    public class PhotoItem
    {
        public EntityPhoto Photo { get; set; }
        public ImageSource Image { get; set; }
    }

    /// <summary>
    /// The photo grid of the incident being edited. The camera hands a picture back through
    /// MessagingCenter: it saves the file into AppSettings.PicturesPath and sends its file name as
    /// PHOTOCAPTURED from an ICameraCapture. Only the newest instance listens, and only the newest
    /// instance is RemovePhotoAction, the callback of the viewer's delete confirmation.
    /// </summary>
    public class AddPhotoViewModel : BaseViewModel
    {
        public const string PHOTOCAPTURED = "PhotoCaptured";
        private const string EXTENSION = "jpg";
        private static AddPhotoViewModel _subscriber;
        private ObservableCollection<PhotoItem> _photoItems;
        private object _selectedItemsGrid;
        private bool _isContentVisible;
        private bool _isMessageVisible;
        private bool _isIndicatorVisible;

        /// <summary>
        /// Receives the boxed bool answer of the delete confirmation. True deletes the photo open
        /// in the viewer (PhotoViewPageViewModel.PhotoID and PhotoName).
        /// </summary>
        public static Action<object> RemovePhotoAction { get; set; }
        public ICommand PhotoCommand { get; set; }
        public ICommand AddPhotoCommand { get; set; }

        public ObservableCollection<PhotoItem> PhotoItems
        {
            get { return _photoItems; }
            set
            {
                if (_photoItems != value)
                {
                    _photoItems = value;
                    OnPropertyChanged(nameof(PhotoItems));
                }
            }
        }

        public object SelectedItemsGrid
        {
            get { return _selectedItemsGrid; }
            set
            {
                if (_selectedItemsGrid != value)
                {
                    _selectedItemsGrid = value;
                    OnPropertyChanged(nameof(SelectedItemsGrid));
                }
            }
        }

        public bool IsContentVisible
        {
            get { return _isContentVisible; }
            set
            {
                if (_isContentVisible != value)
                {
                    _isContentVisible = value;
                    OnPropertyChanged(nameof(IsContentVisible));
                }
            }
        }

        public bool IsMessageVisible
        {
            get { return _isMessageVisible; }
            set
            {
                if (_isMessageVisible != value)
                {
                    _isMessageVisible = value;
                    OnPropertyChanged(nameof(IsMessageVisible));
                }
            }
        }

        public bool IsIndicatorVisible
        {
            get { return _isIndicatorVisible; }
            set
            {
                if (_isIndicatorVisible != value)
                {
                    _isIndicatorVisible = value;
                    OnPropertyChanged(nameof(IsIndicatorVisible));
                }
            }
        }

        public AddPhotoViewModel()
        {
            PhotoCommand = new Command(OnPhotoTapped);
            AddPhotoCommand = new Command(OnAddPhotoTapped);
            RemovePhotoAction = RemovePhoto;
            // The previous instance stops listening, so one capture is stored once. The static
            // field also keeps this instance alive for MessagingCenter, which holds it weakly.
            if (_subscriber != null)
            {
                MessagingCenter.Unsubscribe<ICameraCapture, string>(_subscriber, PHOTOCAPTURED);
            }
            _subscriber = this;
            MessagingCenter.Subscribe<ICameraCapture, string>(this, PHOTOCAPTURED, (camera, fileName) =>
            {
                if (Device.IsInvokeRequired)
                {
                    Device.BeginInvokeOnMainThread(() => OnPhotoCaptured(fileName));
                }
                else
                {
                    OnPhotoCaptured(fileName);
                }
            });
            LoadPhotos();
        }

        private static bool IsClosed => ReportsPageViewModel.IncidentReporting?.IncidentStatusID == (int)IncidentStatus.Closed;

        private static string PicturePath(string fileName) => Path.Combine(AppSettings.PicturesPath, fileName);

        /// <summary>
        /// "a.jpg" gives ".../a_thumb.jpg", the name the image processor writes.
        /// </summary>
        private static string ThumbPath(string fileName) => Path.ChangeExtension(PicturePath(fileName), null) + Constants.IMG_THUMBFORMAT;

        /// <summary>
        /// Rows whose picture is gone are left out; the injuries page deletes them.
        /// </summary>
        private void LoadPhotos()
        {
            try
            {
                var incidentId = ReportsPageViewModel.IncidentReporting?.IncidentId ?? 0;
                var photos = (IMUtil.GetPhotoData(incidentId) ?? Enumerable.Empty<EntityPhoto>())
                    .Where(p => !string.IsNullOrEmpty(p.ImageFileName) && File.Exists(PicturePath(p.ImageFileName)));
                PhotoItems = new ObservableCollection<PhotoItem>(photos.Select(p => new PhotoItem
                {
                    Photo = p,
                    Image = ImageSource.FromFile(File.Exists(ThumbPath(p.ImageFileName)) ? ThumbPath(p.ImageFileName) : PicturePath(p.ImageFileName))
                }));
            }
            catch (Exception ex)
            {
                PhotoItems = new ObservableCollection<PhotoItem>();
                Logger.LogException(GetType().Name, nameof(LoadPhotos), ex.Message, ex, ex.StackTrace, true, false);
            }
            IsContentVisible = PhotoItems.Any();
            IsMessageVisible = !IsContentVisible;
        }

        private async void OnAddPhotoTapped(object obj)
        {
            if (IsIndicatorVisible)
            {
                return;
            }
            try
            {
                if (IsClosed)
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDPHOTO, Constants.MSG_CANNOTADDPHOTOS, "OK");
                    return;
                }
                var camera = DependencyService.Get<ICameraCapture>();
                if (camera == null || !camera.IsCameraAvailable())
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDPHOTO, Constants.MSG_CAMERANOTAVAILABLE, "OK");
                    return;
                }
                IsIndicatorVisible = true;
                // The picture itself arrives as a PHOTOCAPTURED message.
                await camera.TakePhotoAsync();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnAddPhotoTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
            finally
            {
                IsIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Stores the captured picture (a file name in PicturesPath) as a photo of the incident,
        /// makes its thumbnail and shows it. A failed thumbnail leaves the picture in the grid.
        /// </summary>
        private async void OnPhotoCaptured(string fileName)
        {
            try
            {
                var name = string.IsNullOrEmpty(fileName) ? null : Path.GetFileName(fileName);
                var saved = name != null && ReportsPageViewModel.IncidentReporting != null && File.Exists(PicturePath(name))
                    && PhotoData.InsertPhoto(new EntityPhoto
                    {
                        EntityID = ReportsPageViewModel.IncidentReporting.IncidentId,
                        ImageFileName = name,
                        ImageExtension = EXTENSION,
                        Timestamp = DateTime.Now.ToString(Constants.FORMAT_DATESAVEFORMAT, CultureInfo.InvariantCulture)
                    });
                if (!saved)
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDPHOTO, Constants.MSG_IMAGENOTSAVED, "OK");
                    return;
                }
                try
                {
                    AppSettings.ImageProcessor?.LoadAndResizeBitmap(PicturePath(name));
                }
                catch (Exception ex)
                {
                    Logger.LogException(GetType().Name, nameof(OnPhotoCaptured), ex.Message, ex, ex.StackTrace, true, false);
                }
                LoadPhotos();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnPhotoCaptured), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Opens the viewer first, so its view model exists and is subscribed to GetImageAction
        /// when the photo is handed over.
        /// </summary>
        private void OnPhotoTapped(object obj)
        {
            try
            {
                var item = (obj ?? SelectedItemsGrid) as PhotoItem;
                if (item == null)
                {
                    return;
                }
                MainMasterDetailPage.PushPageAction?.Invoke(new PhotoViewPage());
                PhotoViewPageViewModel.GetImageAction?.Invoke(item.Photo);
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnPhotoTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// The injuries page recounts its photos itself when it reappears.
        /// </summary>
        private async void RemovePhoto(object answer)
        {
            if (!(answer is bool confirmed) || !confirmed)
            {
                return;
            }
            try
            {
                IMUtil.DeletePhoto(PhotoViewPageViewModel.PhotoID);
                var name = PhotoViewPageViewModel.PhotoName;
                if (!string.IsNullOrEmpty(name))
                {
                    foreach (var path in new[] { PicturePath(name), ThumbPath(name) })
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                }
                MainMasterDetailPage.PopPageAction?.Invoke();
                LoadPhotos();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(RemovePhoto), ex.Message, ex, ex.StackTrace, true, false);
                await Alert.ShowAlertAsync(Constants.HEADING_DELETEPHOTO, Constants.ERR_IMAGENOTDELETED, "OK");
            }
        }
    }
}
