using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The add-witness popup. A witness is either an employee picked from the list, which fills
    /// the name and number and keeps the employee's PersonID, or anyone typed in by name and
    /// number. Done hands the new person to the witness section through
    /// EmployeeClosedView.WitnessDataLoadAction.
    /// </summary>
    public class AddWitnessViewModel : BaseViewModel
    {
        private Person _witness;
        private string _witnessName;
        private string _contactNumber;
        private bool _isBusy;

        public List<Person> WitnessList { get; }
        /// <summary>
        /// The employee picker shows only when there are employees to pick.
        /// </summary>
        public bool IsEmployeeVisible { get; }
        /// <summary>
        /// Name and number stay editable, so a picked employee's number can be corrected, or the
        /// name replaced by someone who is not an employee.
        /// </summary>
        public bool IsFieldEnabled { get; } = true;
        public ICommand CancelCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        /// <summary>
        /// Picking an employee copies their name and number into the fields; clearing the
        /// selection leaves the fields as they are.
        /// </summary>
        public Person Witness
        {
            get => _witness;
            set
            {
                if (_witness != value)
                {
                    _witness = value;
                    OnPropertyChanged(nameof(Witness));
                    if (value != null)
                    {
                        WitnessName = value.FullName;
                        ContactNumber = value.Phone;
                    }
                }
            }
        }

        /// <summary>
        /// A name that no longer matches the picked employee drops the pick, so the witness is
        /// saved as a typed-in person (PersonID 0) and not linked to the wrong employee.
        /// </summary>
        public string WitnessName
        {
            get => _witnessName;
            set
            {
                if (_witnessName != value)
                {
                    _witnessName = value;
                    OnPropertyChanged(nameof(WitnessName));
                    if (Witness != null && !string.Equals(value?.Trim(), Witness.FullName?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        Witness = null;
                    }
                }
            }
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set
            {
                if (_contactNumber != value)
                {
                    _contactNumber = value;
                    OnPropertyChanged(nameof(ContactNumber));
                }
            }
        }

        public AddWitnessViewModel()
        {
            WitnessList = IMUtil.Employees?.ToList() ?? new List<Person>();
            IsEmployeeVisible = WitnessList.Any();
            CancelCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
            DoneCommand = new Command(OnDoneTapped);
        }

        private async void OnDoneTapped()
        {
            // A second tap while the first is still alerting or closing the popup is ignored.
            if (_isBusy)
            {
                return;
            }
            _isBusy = true;
            try
            {
                var name = WitnessName?.Trim();
                var phone = ContactNumber?.Trim();
                if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(phone))
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDWITNESS, Constants.MSG_WITNESSFIELDVERIFICATION);
                    return;
                }
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(phone))
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDWITNESS, Constants.MSG_FIELDVERIFICATION);
                    return;
                }
                var personId = Witness?.PersonID ?? 0;
                // The same name and number, or the same employee, is one witness.
                if (DataModel.AddWitnessList?.Any(p => string.Equals(p.FullName?.Trim(), name, StringComparison.OrdinalIgnoreCase) && p.Phone?.Trim() == phone
                    || personId != 0 && p.PersonID == personId) ?? false)
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDWITNESS, Constants.MSG_CHECKEXISTINGWITNESS);
                    return;
                }
                EmployeeClosedView.WitnessDataLoadAction?.Invoke(new Person
                {
                    FullName = name,
                    Phone = phone,
                    PersonID = personId,
                    PersonTypeID = (int)PersonType.Witness,
                    PersonTypeName = IMUtil.SysPersonTypes?.FirstOrDefault(t => t.PersonTypeID == (int)PersonType.Witness)?.PersonTypeName ?? nameof(PersonType.Witness)
                });
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnDoneTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
            finally
            {
                _isBusy = false;
            }
        }
    }
}
