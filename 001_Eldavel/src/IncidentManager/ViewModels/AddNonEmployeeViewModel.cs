/*
 * Offers only the person types listed in DataModel.NonEmployeePersonTypes. Done trims the name and
 * contact number, requires the type and both fields, and rejects a name and number pair already in
 * DataModel.AddNonEmployeeList. It then closes the popup and passes a new Person of the chosen
 * type to EmployeeClosedView.NonEmployeeDataLoadAction. Cancel only closes the popup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// Adds someone who is not an employee: their type, name and contact number.
    /// </summary>
    public class AddNonEmployeeViewModel : BaseViewModel
    {
        private SysPersonType _personType;
        private string _nonEmployeeName;
        private string _contactNumber;

        public List<SysPersonType> PersonTypes { get; }
        public ICommand CancelCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        public SysPersonType PersonType
        {
            get => _personType;
            set
            {
                if (_personType != value)
                {
                    _personType = value;
                    OnPropertyChanged(nameof(PersonType));
                }
            }
        }

        public string NonEmployeeName
        {
            get => _nonEmployeeName;
            set
            {
                if (_nonEmployeeName != value)
                {
                    _nonEmployeeName = value;
                    OnPropertyChanged(nameof(NonEmployeeName));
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

        public AddNonEmployeeViewModel()
        {
            // If IMUtil returns none of those type IDs, the picker is empty and Done can never
            // pass the check below.
            PersonTypes = IMUtil.SysPersonTypes?.Where(t => DataModel.NonEmployeePersonTypes.Contains(t.PersonTypeID)).ToList() ?? new List<SysPersonType>();
            CancelCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
            DoneCommand = new Command(OnDoneTapped);
        }

        private async void OnDoneTapped()
        {
            // Trimmed before checking, so a name made only of spaces becomes empty and is
            // rejected.
            var name = NonEmployeeName?.Trim();
            var phone = ContactNumber?.Trim();
            if (PersonType == null || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(phone))
            {
                await Alert.ShowAlertAsync(Constants.HEADING_ADDNONEMPLOYEE, Constants.MSG_FIELDVERIFICATION);
                return;
            }
            // An exact, case-sensitive match on both trimmed values: the same name with a
            // different number is allowed as a new person.
            if (DataModel.AddNonEmployeeList?.Any(p => p.FullName == name && p.Phone == phone) ?? false)
            {
                await Alert.ShowAlertAsync(Constants.HEADING_ADDNONEMPLOYEE, Constants.MSG_CHECKEXISTINGEMPLOYEE);
                return;
            }
            // The popup closes before the section receives the person.
            await PopupNavigation.Instance.PopAsync();
            // PersonID is left at its default, since someone outside the employee list has no ID
            // yet; the type name is copied for display.
            EmployeeClosedView.NonEmployeeDataLoadAction?.Invoke(new Person
            {
                FullName = name,
                Phone = phone,
                PersonTypeID = PersonType.PersonTypeID,
                PersonTypeName = PersonType.PersonTypeName
            });
        }
    }
}
