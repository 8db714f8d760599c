/*
 * Lists the employees from IMUtil.Employees who are not yet in DataModel.AddEmployeeList and lets
 * the user pick one. Done closes the popup and hands EmployeeClosedView.EmployeeDataLoadAction a
 * new Person carrying the choice's ID, name and phone, typed as Staff. Cancel only closes the
 * popup.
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
    /// Picks an employee, one not yet in the incident, for the employees section.
    /// </summary>
    public class AddEmployeeViewModel : BaseViewModel
    {
        private Person _employee;

        public List<Person> EmployeeItems { get; }
        public ICommand CancelCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        public Person Employee
        {
            get => _employee;
            set
            {
                if (_employee != value)
                {
                    _employee = value;
                    OnPropertyChanged(nameof(Employee));
                }
            }
        }

        public AddEmployeeViewModel()
        {
            // A null list counts as no one added. For example, if the list holds PersonIDs 3 and
            // 7, those two are left out below.
            var added = DataModel.AddEmployeeList?.Select(p => p.PersonID).ToList() ?? new List<int>();
            // Built once, so the choices do not change while the popup is open.
            EmployeeItems = IMUtil.Employees?.Where(e => !added.Contains(e.PersonID)).ToList() ?? new List<Person>();
            CancelCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
            DoneCommand = new Command(OnDoneTapped);
        }

        private async void OnDoneTapped()
        {
            // Without a selection the alert shows and the popup stays open.
            if (Employee == null)
            {
                await Alert.ShowAlertAsync(Constants.HEADING_ADDEMPLOYEE, Constants.MSG_EMPLOYEEVERIFIATION);
                return;
            }
            // The popup closes before the section receives the person.
            await PopupNavigation.Instance.PopAsync();
            // A copy is handed over instead of the picked object, so setting the Staff type here
            // leaves the entry in IMUtil.Employees as it was.
            EmployeeClosedView.EmployeeDataLoadAction?.Invoke(new Person
            {
                PersonID = Employee.PersonID,
                FullName = Employee.FullName,
                Phone = Employee.Phone,
                PersonTypeID = (int)PersonType.Staff
            });
        }
    }
}
