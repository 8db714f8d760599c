/*
 * Edits the injuries-sustained and first-aid text of the incident in
 * ReportsPageViewModel.IncidentReporting and shows how many photos it has. Saving runs through the
 * static UpdateData delegate, which is bound to the latest instance's UpdateDatabase. OnNextTapped
 * clears _isBackPressed, so both fields must be filled before saving. BackOperation sets it, so
 * whatever was entered is saved and IsInjuryInProgress records a blank field.
 * PhotoDetailsPage.IsDisableNext is shared state: it blocks repeat Next taps, is cleared on a
 * validation failure or an error, and after a save decides between pushing WitnessPage and
 * popping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    public class PhotoDetailsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by both text setters and cleared after loading and after a successful save, so it
        /// tells whether the texts were edited since then.
        /// </summary>
        public static bool IsChanged { get; set; }
        private string _injuriesSustained;
        private string _firstAidTreatment;
        private string _photosCount;
        private bool _isFieldEnabled;
        /// <summary>
        /// Static so the static BackOperation can set it. It tells UpdateDatabase whether to check
        /// the fields (Next) or save whatever is entered (Back).
        /// </summary>
        private static bool _isBackPressed;
        private int _photoCount;
        public ICommand PhotoCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public static Action UpdateData { get; set; }
        public static bool IsInjuryInProgress { get; set; }
        public string InjuriesSustained
        {
            get { return _injuriesSustained; }
            set
            {
                if (_injuriesSustained != value)
                {
                    _injuriesSustained = value;
                    OnPropertyChanged(nameof(InjuriesSustained));
                    IsChanged = true;
                }
            }
        }

        public string FirstAidTreatment
        {
            get { return _firstAidTreatment; }
            set
            {
                if (_firstAidTreatment != value)
                {
                    _firstAidTreatment = value;
                    OnPropertyChanged(nameof(FirstAidTreatment));
                    IsChanged = true;
                }
            }
        }

        public bool IsFieldEnabled
        {
            get { return _isFieldEnabled; }
            set
            {
                if (_isFieldEnabled != value)
                {
                    _isFieldEnabled = value;
                    OnPropertyChanged(nameof(IsFieldEnabled));
                }
            }
        }

        public string PhotosCount
        {
            get { return _photosCount; }
            set
            {
                if(_photosCount != value)
                {
                    _photosCount = value;
                    OnPropertyChanged(nameof(PhotosCount));
                }
            }
        }

        public static Action GetPhotoCountAction { get; set; }
        public PhotoDetailsPageViewModel()
        {
            PhotoCommand = new Command(OnPhotoTapped);
            NextCommand = new Command(OnNextTapped);
            BackCommand = new Command(OnBackTapped);
            // Exposes PhotoCount to other code. The constructor does not call it, so PhotosCount
            // stays null until this delegate is invoked.
            GetPhotoCountAction = PhotoCount;
            // UpdateData is reset so only this instance's save handler runs, as GetPhotoCountAction
            // holds only this instance's count.
            if(UpdateData != null)
            {
                UpdateData = null;
            }
            UpdateData += UpdateDatabase;
            LoadData();
            // LoadData assigns through the setters, which set IsChanged, so the flag is cleared
            // again once loading is done.
            IsChanged = false;
            IsInjuryInProgress = false;
        }

        private void OnBackTapped(object obj)
        {
           BackOperation();
        }

        /// <summary>
        /// On the Next path, a blank or whitespace-only field (for example "  ", trimmed to "")
        /// shows an alert, re-enables Next and stops without saving. On the Back path there is no
        /// alert: IsInjuryInProgress records whether either field is blank and the save goes ahead.
        /// Both paths store the trimmed texts on IncidentReporting and write them with
        /// IMUtil.UpdateIncident.
        /// </summary>
        private async void UpdateDatabase()
        {
            try
            {
                if (!_isBackPressed)
                {
                    if (string.IsNullOrEmpty(InjuriesSustained?.Trim()))
                    {
                        await Alert.ShowAlertAsync("Injuries and First Aid", "Please enter the injuries sustained field and continue.", "OK");
                        PhotoDetailsPage.IsDisableNext = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(FirstAidTreatment?.Trim()))
                    {
                        await Alert.ShowAlertAsync("Injuries and First Aid", "Please enter the first aid/treatment field and continue.", "OK");
                        PhotoDetailsPage.IsDisableNext = false;
                        return;
                    }
                }
                else
                {
                    if(string.IsNullOrEmpty(InjuriesSustained?.Trim()) || string.IsNullOrEmpty(FirstAidTreatment?.Trim()))
                    {
                        IsInjuryInProgress = true;
                    }
                    else
                    {
                        IsInjuryInProgress = false;
                    }
                }

                ReportsPageViewModel.IncidentReporting.FirstAidTreatment = FirstAidTreatment?.Trim();
                ReportsPageViewModel.IncidentReporting.InjuriesSustained = InjuriesSustained?.Trim();
                IMUtil.UpdateIncident(ReportsPageViewModel.IncidentReporting);
                // After saving, a set IsDisableNext moves on to WitnessPage and a cleared one pops
                // back.
                if (PhotoDetailsPage.IsDisableNext)
                {
                    MainMasterDetailPage.PushPageAction?.Invoke(new WitnessPage());
                }
                else
                {
                    MainMasterDetailPage.PopPageAction?.Invoke();
                }
                IsChanged = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(UpdateDatabase), ex.Message, ex, ex.StackTrace, true, false);
                PhotoDetailsPage.IsDisableNext = false;
            }
        }

        /// <summary>
        /// Each stored photo whose image is missing from PicturesPath has its record deleted, along
        /// with its thumbnail if that file exists. The thumbnail name drops the last four
        /// characters and adds "_thumb.jpg", so "abc.jpg" gives "abc_thumb.jpg". The count then
        /// comes from the store: 1 gives "1 photo", while 0 or 3 give "0 photos" or "3 photos".
        /// </summary>
        private void PhotoCount()
        {
            var photoList = IMUtil.GetPhotoData(ReportsPageViewModel.IncidentReporting.IncidentId);
            if (photoList != null && photoList.Any())
            {
                foreach (EntityPhoto emp in photoList)
                {
                    if (!File.Exists(Path.Combine(AppSettings.PicturesPath, emp.ImageFileName)))
                    {
                        IMUtil.DeletePhoto(emp.PhotoID);
                        if (File.Exists(Path.Combine(AppSettings.PicturesPath, emp.ImageFileName)))
                        {
                            File.Delete(Path.Combine(AppSettings.PicturesPath, emp.ImageFileName));
                        }
                        if (File.Exists(Path.Combine(AppSettings.PicturesPath, $"{emp.ImageFileName.Remove(emp.ImageFileName.Length - 4)}_thumb.jpg")))
                        {
                            File.Delete(Path.Combine(AppSettings.PicturesPath, $"{emp.ImageFileName.Remove(emp.ImageFileName.Length - 4)}_thumb.jpg"));
                        }
                    }
                }
            }
            _photoCount = IMUtil.GetPhotoCount(ReportsPageViewModel.IncidentReporting.IncidentId);
            if (_photoCount == 1)
            {
                PhotosCount = _photoCount.ToString() + " photo";
            }
            else
            {
                PhotosCount = _photoCount.ToString() + " photos";
            }
        }

        private void LoadData()
        {
            try
            {
                FirstAidTreatment = ReportsPageViewModel.IncidentReporting?.FirstAidTreatment;
                InjuriesSustained = ReportsPageViewModel.IncidentReporting?.InjuriesSustained;

                // The fields lock only when the status equals Closed. IncidentReporting is read
                // with ?. above but accessed directly here, so a null report throws and the error
                // is logged.
                if (ReportsPageViewModel.IncidentReporting.IncidentStatusID == (int)IncidentStatus.Closed)
                {
                    IsFieldEnabled = false;
                }
                else
                {
                    IsFieldEnabled = true;
                }

                IsChanged = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(LoadData), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// IsDisableNext also serves as a busy flag: a second tap while a save is running returns
        /// at once. UpdateDatabase is async void and is not awaited, so its own catch handles its
        /// errors and clears the flag.
        /// </summary>
        private void OnNextTapped(object obj)
        {
            try
            {
                if (PhotoDetailsPage.IsDisableNext)
                {
                    return;
                }

                PhotoDetailsPage.IsDisableNext = true;
                _isBackPressed = false;
                UpdateDatabase();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnNextTapped), ex.Message, ex, ex.StackTrace, true, false);
                PhotoDetailsPage.IsDisableNext = false;
            }
        }

        private void OnPhotoTapped(object obj)
        {
            try
            {
                MainMasterDetailPage.PushPageAction?.Invoke(new AddPhotoView());
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnPhotoTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Static so the page's back handling can save without an instance. It reaches the instance
        /// whose UpdateDatabase was last attached to UpdateData, and saves nothing if none is
        /// attached.
        /// </summary>
        public static void BackOperation()
        {
            _isBackPressed = true;
            UpdateData?.Invoke();
        }
    }
}
