/*
 * Lists the employees added to the incident as EmployeeItem rows that wrap the same Person
 * instances held in DataModel.AddEmployeeList. Removing a row takes the person out of both the
 * shown list and the working list, so the removal reaches whatever later reads
 * DataModel.AddEmployeeList. Done only closes the popup.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The employees added to the incident, each of which can be removed.
    /// </summary>
    public class EmployeeListViewModel : BaseViewModel
    {
        public class EmployeeItem
        {
            public Person Person { get; set; }
            public string Employee => Person.FullName;
        }

        public ObservableCollection<EmployeeItem> EmployeeList { get; }
        public EmployeeItem EmployeeSelected { get; set; }
        public ICommand RemoveCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        public EmployeeListViewModel()
        {
            // This is a snapshot taken at construction, so people added to
            // DataModel.AddEmployeeList afterwards do not appear. A null list gives an empty view.
            EmployeeList = new ObservableCollection<EmployeeItem>((DataModel.AddEmployeeList ?? new ObservableCollection<Person>()).Select(p => new EmployeeItem { Person = p }));
            RemoveCommand = new Command(obj =>
            {
                // The tapped control's BindingContext is the row. If it is anything else, item is
                // null and both Remove calls find nothing to remove.
                var item = (obj as BindableObject)?.BindingContext as EmployeeItem;
                EmployeeList.Remove(item);
                DataModel.AddEmployeeList?.Remove(item?.Person);
            });
            DoneCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
        }
    }
}
