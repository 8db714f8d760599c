using System;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The last step of an incident: who reports it and the witnesses. Back saves and leaves,
    /// Preview saves and shows the report, Complete closes the incident (which queues it for
    /// upload) and Finish returns to the reports list. A closed incident is read-only: nothing is
    /// saved for it any more.
    /// </summary>
    public class WitnessPageViewModel : BaseViewModel
    {
        private const string HEADING_COMPLETEINCIDENT = "Complete Incident";
        private const string MSG_COMPLETEINCIDENT = "Do you want to complete the incident? It cannot be edited afterwards.";
        private string _name;
        private string _phone;
        private bool _isFieldEnabled;
        private bool _isBackButtonVisible;
        private bool _isLeaving;

        /// <summary>
        /// The save-and-leave of the newest page; BackOperation runs it.
        /// </summary>
        public static Action UpdateData { get; set; }

        public ICommand BackCommand { get; set; }
        public ICommand CompleteCommand { get; set; }
        public ICommand PreviewCommand { get; set; }
        public ICommand FinishCommand { get; set; }
        public bool IsWitnessVisible { get; } = true;

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        /// <summary>
        /// True while the incident is below Closed; enables Complete.
        /// </summary>
        public bool IsFieldEnabled
        {
            get => _isFieldEnabled;
            set
            {
                if (_isFieldEnabled != value)
                {
                    _isFieldEnabled = value;
                    OnPropertyChanged(nameof(IsFieldEnabled));
                }
            }
        }

        /// <summary>
        /// Shows the button that returns to the reports list, once the incident is closed.
        /// </summary>
        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            set
            {
                if (_isBackButtonVisible != value)
                {
                    _isBackButtonVisible = value;
                    OnPropertyChanged(nameof(IsBackButtonVisible));
                }
            }
        }

        public WitnessPageViewModel()
        {
            BackCommand = new Command(OnBackTapped);
            CompleteCommand = new Command(OnCompleteTapped);
            PreviewCommand = new Command(OnPreviewTapped);
            FinishCommand = new Command(OnFinishTapped);
            // Replaced, not added to, so the hardware back saves through this page only.
            UpdateData = UpdateDatabase;
            LoadData();
        }

        /// <summary>
        /// The hardware back button: the same as the page's back arrow. Without a page to save
        /// (the actions were cleared) it still leaves, so the back button is never dead.
        /// </summary>
        public static void BackOperation()
        {
            if (UpdateData != null)
            {
                UpdateData();
            }
            else
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
            }
        }

        private void LoadData()
        {
            try
            {
                var incident = ReportsPageViewModel.IncidentReporting;
                // The reporter is the one stored with the incident, else the signed-in user.
                Name = string.IsNullOrEmpty(incident?.ReportedByName) ? AppSettings.LocalUser?.FullName : incident.ReportedByName;
                Phone = string.IsNullOrEmpty(incident?.ReportedByPhone) ? AppSettings.LocalUser?.Phone : incident.ReportedByPhone;
                IsFieldEnabled = incident?.IncidentStatusID < (int)IncidentStatus.Closed;
                IsBackButtonVisible = !IsFieldEnabled;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(LoadData), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private void OnBackTapped(object obj)
        {
            BackOperation();
        }

        /// <summary>
        /// Saves and pops the page; repeated taps while it leaves are ignored.
        /// </summary>
        private void UpdateDatabase()
        {
            if (_isLeaving)
            {
                return;
            }
            _isLeaving = true;
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(UpdateDatabase), ex.Message, ex, ex.StackTrace, true, false);
            }
            MainMasterDetailPage.PopPageAction?.Invoke();
        }

        /// <summary>
        /// Stores the reporter and the witnesses of an open incident. Witnesses are saved only when
        /// the section has been built, so a missing list never wipes the stored ones.
        /// </summary>
        private void Save()
        {
            var incident = ReportsPageViewModel.IncidentReporting;
            if (incident == null || incident.IncidentStatusID >= (int)IncidentStatus.Closed)
            {
                return;
            }
            incident.ReportedByName = Name;
            incident.ReportedByPhone = Phone;
            IMUtil.UpdateIncident(incident);
            if (DataModel.AddWitnessList != null)
            {
                IMUtil.SaveMappedPersons(incident.IncidentId, new[] { (int)PersonType.Witness }, DataModel.AddWitnessList);
            }
        }

        private async void OnCompleteTapped(object obj)
        {
            try
            {
                if (IsFieldEnabled)
                {
                    await Alert.ShowConfirmationAlertAsync(HEADING_COMPLETEINCIDENT, MSG_COMPLETEINCIDENT, OnCompleteConfirmed, false, "YES", "NO");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnCompleteTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// obj is the answer of the confirmation. Closing the incident makes the sync upload it
        /// once it is no longer the open item (the reports list clears that).
        /// </summary>
        private async void OnCompleteConfirmed(object obj)
        {
            try
            {
                var incident = ReportsPageViewModel.IncidentReporting;
                if (!(obj is bool answer) || !answer || incident == null || incident.IncidentStatusID >= (int)IncidentStatus.Closed)
                {
                    return;
                }
                Save();
                incident.IncidentStatusID = (int)IncidentStatus.Closed;
                IMUtil.UpdateIncident(incident);
                IsFieldEnabled = false;
                IsBackButtonVisible = true;
                WitnessOpenedViewModel.DisableEditingAction?.Invoke();
                EmployeeClosedViewModel.DisableWitnessAction?.Invoke();
                await Alert.ShowAlertAsync(HEADING_COMPLETEINCIDENT, Constants.ALERT_COMPLETEINCIDENT, "OK");
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnCompleteConfirmed), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private void OnPreviewTapped(object obj)
        {
            try
            {
                Save();
                MainMasterDetailPage.PushPageAction?.Invoke(new PreviewPage());
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnPreviewTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Pops back to the reports list at the root. The pops are counted first, not looped on
        /// the stack count: a pop completes asynchronously, so the count may not have dropped yet
        /// when the next one is requested (the navigation page queues them).
        /// </summary>
        private void OnFinishTapped(object obj)
        {
            try
            {
                if (_isLeaving)
                {
                    return;
                }
                _isLeaving = true;
                var pops = (MainMasterDetailPage.GetStackCountAction?.Invoke() ?? 1) - 1;
                for (var i = 0; i < pops; i++)
                {
                    MainMasterDetailPage.PopPageAction?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnFinishTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
