/*
 * Builds the header of one people section. When it is constructed it reads DataModel.PersonType
 * once and the status of ReportsPageViewModel.IncidentReporting, and from them picks the title,
 * which one of the three add buttons is visible, and whether that button is enabled. The button is
 * enabled only while the status is below Closed. Only the witness case keeps a changeable enabled
 * flag, which a static action can switch off later; the other flags are fixed at construction.
 * Each add command opens a popup, and adding an employee first checks that there are employees to
 * pick.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The header of a people section: its title and the button that adds a person. Which section
    /// it heads is read from DataModel.PersonType when it is built.
    /// </summary>
    public class EmployeeClosedViewModel : BaseViewModel
    {
        public string Text { get; }
        public bool IsEmployeeVisible { get; }
        public bool IsNonEmployeeVisible { get; }
        public bool WitnessVisible { get; }
        public bool IsEmployeeEnabled { get; }
        public bool IsNonEmployeeEnabled { get; }
        private bool _isWitnessEnabled;

        /// <summary>
        /// Invoked by WitnessPageViewModel when the incident is completed, so the witness header
        /// stops offering add on the page still shown.
        /// </summary>
        internal static Action DisableWitnessAction { get; set; }

        public bool IsWitnessEnabled
        {
            get => _isWitnessEnabled;
            private set
            {
                if (_isWitnessEnabled != value)
                {
                    _isWitnessEnabled = value;
                    OnPropertyChanged(nameof(IsWitnessEnabled));
                }
            }
        }
        public ICommand AddEmployeeCommand { get; set; }
        public ICommand AddNonEmployeeCommand { get; set; }
        public ICommand WitnessCommand { get; set; }

        public EmployeeClosedViewModel()
        {
            // IncidentReporting must be set before the header is built, because a null incident
            // throws here. Any status numbered below Closed counts as open.
            var isOpen = ReportsPageViewModel.IncidentReporting.IncidentStatusID < (int)IncidentStatus.Closed;
            switch (DataModel.PersonType)
            {
                case PersonType.Staff:
                    Text = Constants.HEADING_ADDEMPLOYEEDETAILS;
                    IsEmployeeVisible = true;
                    IsEmployeeEnabled = isOpen;
                    break;
                case PersonType.Witness:
                    Text = Constants.HEADING_ADDWITNESSDETAILS;
                    WitnessVisible = true;
                    IsWitnessEnabled = isOpen;
                    // The action is assigned, not added to, so the newest witness header replaces
                    // any earlier one, and only that header is disabled when the action is
                    // invoked.
                    DisableWitnessAction = () => IsWitnessEnabled = false;
                    break;
                // Any PersonType other than Staff and Witness gets the non-employee header.
                default:
                    Text = Constants.HEADING_ADDNONEMPLOYEE;
                    IsNonEmployeeVisible = true;
                    IsNonEmployeeEnabled = isOpen;
                    break;
            }
            // All three commands are created whatever the section is; the visibility flags above
            // decide which button shows.
            AddEmployeeCommand = new Command(OnAddEmployeeTapped);
            AddNonEmployeeCommand = new Command(async () => await PopupNavigation.Instance.PushAsync(new AddNonEmployeePopup()));
            WitnessCommand = new Command(async () => await PopupNavigation.Instance.PushAsync(new AddWitnessView()));
        }

        private async void OnAddEmployeeTapped()
        {
            // A null or empty employee list shows an alert instead of opening a picker with
            // nothing in it.
            if (IMUtil.Employees?.Any() ?? false)
            {
                await PopupNavigation.Instance.PushAsync(new AddEmployeePopup());
            }
            else
            {
                await Alert.ShowAlertAsync(Constants.HEADING_ADDEMPLOYEE, Constants.MSG_NOEMPLOYEES);
            }
        }
    }
}
