/*
 * Edits the first step of ReportsPageViewModel.IncidentReporting. The constructor reads the
 * incident's type, severity, date and time into bindable properties, parsing the stored text with
 * fixed formats, and falls back to today and the current minute. Each setter sets _isChanged,
 * which the constructor clears at its end, so only the user's edits count. Next validates the
 * fields, writes them back, stores the incident and both people lists through IMUtil and pushes
 * LocationPage; for a closed incident it skips validation and saving. Back asks for confirmation
 * when this page or either people section has unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Models;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The first step of an incident: type, date, time, severity and the people affected. Next
    /// checks and saves them (a new incident is stored here) and moves on to the location.
    /// </summary>
    public class AddIncidentPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The incident date is stored as text: two-digit day, two-digit month, four-digit year.
        /// </summary>
        private const string DATEFORMAT = "dd/MM/yyyy";
        /// <summary>
        /// TimeSpan formats need the colon escaped; "hh" is the hours part, so 14 hours 5 minutes
        /// is stored as "14:05".
        /// </summary>
        private const string TIMEFORMAT = @"hh\:mm";
        /// <summary>
        /// Static so that BackOperation can reach a view model; each new instance replaces it, so
        /// the newest page handles the hardware back button.
        /// </summary>
        private static Action _backAction;
        private SysIncidentType _incidentType;
        private SysSeverityType _severityType;
        private DateTime _dateOfIncident;
        private TimeSpan _timeOfIncident;
        private bool _isChanged;

        public ICommand BackCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public List<SysIncidentType> IncidentTypeList { get; }
        public List<SysSeverityType> SeverityList { get; }
        public bool IsEmployeeVisible { get; } = true;
        public bool IsNonEmployeeVisible { get; } = true;
        /// <summary>
        /// Fixed in the constructor, so a status change made while the page is open is not picked
        /// up.
        /// </summary>
        public bool IsFieldEnabled { get; }

        public SysIncidentType IncidentType
        {
            get => _incidentType;
            set
            {
                if (_incidentType != value)
                {
                    _incidentType = value;
                    OnPropertyChanged(nameof(IncidentType));
                    _isChanged = true;
                }
            }
        }

        public SysSeverityType SeverityType
        {
            get => _severityType;
            set
            {
                if (_severityType != value)
                {
                    _severityType = value;
                    OnPropertyChanged(nameof(SeverityType));
                    _isChanged = true;
                }
            }
        }

        public DateTime DateOfIncident
        {
            get => _dateOfIncident;
            set
            {
                if (_dateOfIncident != value)
                {
                    _dateOfIncident = value;
                    OnPropertyChanged(nameof(DateOfIncident));
                    _isChanged = true;
                }
            }
        }

        public TimeSpan TimeOfIncident
        {
            get => _timeOfIncident;
            set
            {
                if (_timeOfIncident != value)
                {
                    _timeOfIncident = value;
                    OnPropertyChanged(nameof(TimeOfIncident));
                    _isChanged = true;
                }
            }
        }

        public AddIncidentPageViewModel()
        {
            BackCommand = new Command(OnBackTapped);
            NextCommand = new Command(OnNextTapped);
            _backAction = () => OnBackTapped(null);

            // The incident must already be set, because the lines below read its fields without a
            // null check.
            var incident = ReportsPageViewModel.IncidentReporting;
            IncidentTypeList = IMUtil.IncidentTypes?.ToList() ?? new List<SysIncidentType>();
            SeverityList = IMUtil.SeverityTypes?.ToList() ?? new List<SysSeverityType>();
            // An ID with no match gives null, which Validate then reports.
            IncidentType = IncidentTypeList.FirstOrDefault(i => i.IncidentTypeID == incident.IncidentTypeID);
            SeverityType = SeverityList.FirstOrDefault(i => i.SeverityTypeID == incident.SeverityTypeID);
            // A missing or unparsable date falls back to today at midnight.
            DateOfIncident = DateTime.TryParseExact(incident.IncidentDate, DATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.Now.Date;
            // A missing time falls back to the current hour and minute, with seconds set to zero.
            TimeOfIncident = TimeSpan.TryParseExact(incident.IncidentTime ?? string.Empty, TIMEFORMAT, CultureInfo.InvariantCulture, out var time) ? time : new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
            // Any status numbered below Closed counts as editable.
            IsFieldEnabled = incident.IncidentStatusID < (int)IncidentStatus.Closed;
            // The setters above have set the flag, so it is reset here to make the loaded values
            // the baseline.
            _isChanged = false;
        }

        /// <summary>
        /// The hardware back button: the same as the page's back arrow.
        /// </summary>
        public static void BackOperation()
        {
            _backAction?.Invoke();
        }

        /// <summary>
        /// Unsaved changes of an open incident are only dropped once the user agrees.
        /// </summary>
        private async void OnBackTapped(object obj)
        {
            // For a closed incident, nothing can be changed, so the page leaves without asking,
            // and the section checks are not even run.
            if (IsFieldEnabled && (_isChanged || EmployeeOpenedViewModel.CheckForChanges() || NonEmployeeOpenedViewModel.CheckForChanges()))
            {
                // The answer arrives boxed and is cast straight to bool.
                await Alert.ShowConfirmationAlertAsync(Constants.HEADING_EXIT, Constants.MSG_BACKCONFIRMATION, answer =>
                {
                    if ((bool)answer)
                    {
                        MainMasterDetailPage.PopPageAction?.Invoke();
                    }
                });
            }
            else
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
            }
        }

        private async void OnNextTapped(object obj)
        {
            // The flag is static on the page and shared, so a second tap while the location page
            // is being pushed is ignored; after a successful push it stays set.
            if (AddIncidentDetailsPage.IsDisableNext)
            {
                return;
            }
            AddIncidentDetailsPage.IsDisableNext = true;
            try
            {
                if (IsFieldEnabled)
                {
                    // Validate guarantees that the type and severity are non-null by the time Save
                    // uses them.
                    var message = Validate();
                    if (message != null)
                    {
                        await Alert.ShowAlertAsync(Constants.HEADING_ADDINCIDENT, message, "OK");
                        // Only a failed check or an exception clears the flag, so the user can
                        // correct the field and tap Next again.
                        AddIncidentDetailsPage.IsDisableNext = false;
                        return;
                    }
                    Save();
                }
                // A closed incident goes straight to the location step without being validated or
                // saved.
                MainMasterDetailPage.PushPageAction?.Invoke(new LocationPage());
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnNextTapped), ex.Message, ex, ex.StackTrace, true, false);
                AddIncidentDetailsPage.IsDisableNext = false;
            }
        }

        /// <summary>
        /// The first missing or wrong field's message, or null.
        /// </summary>
        private string Validate()
        {
            if (IncidentType == null)
            {
                return Constants.MSG_CHECKINCIDENT;
            }
            // The date and time are combined first: today's date with a time one hour ahead is
            // rejected as being in the future.
            if (DateOfIncident.Date + TimeOfIncident > DateTime.Now)
            {
                return Constants.MSG_CHECKVALIDTIME;
            }
            if (SeverityType == null)
            {
                return Constants.MSG_CHECKSEVERITY;
            }
            // Null lists count as empty; at least one employee or non-employee is required.
            if (!(DataModel.AddEmployeeList?.Any() ?? false) && !(DataModel.AddNonEmployeeList?.Any() ?? false))
            {
                return Constants.MSG_CHECKEMPLOYE;
            }
            return null;
        }

        private void Save()
        {
            var incident = ReportsPageViewModel.IncidentReporting;
            incident.IncidentTypeID = IncidentType.IncidentTypeID;
            incident.SeverityTypeID = SeverityType.SeverityTypeID;
            incident.IncidentDate = DateOfIncident.ToString(DATEFORMAT, CultureInfo.InvariantCulture);
            incident.IncidentTime = TimeOfIncident.ToString(TIMEFORMAT, CultureInfo.InvariantCulture);
            IMUtil.UpdateIncident(incident);
            SyncService.Instance.CurrentItemId = incident.IncidentId;
            // The employee list is mapped under the Staff type and the non-employee list under the
            // three types in DataModel.NonEmployeePersonTypes, both keyed by the incident's
            // IncidentId after the update.
            IMUtil.SaveMappedPersons(incident.IncidentId, new[] { (int)PersonType.Staff }, DataModel.AddEmployeeList);
            IMUtil.SaveMappedPersons(incident.IncidentId, DataModel.NonEmployeePersonTypes, DataModel.AddNonEmployeeList);
            // What is stored now is what later changes are measured against.
            EmployeeOpenedViewModel.EmpList = new System.Collections.ObjectModel.ObservableCollection<Person>(DataModel.AddEmployeeList);
            NonEmployeeOpenedViewModel.NonEmpList = new System.Collections.ObjectModel.ObservableCollection<Person>(DataModel.AddNonEmployeeList);
            // Cleared after saving, so going back right afterwards does not ask for confirmation
            // about this page.
            _isChanged = false;
        }
    }
}
