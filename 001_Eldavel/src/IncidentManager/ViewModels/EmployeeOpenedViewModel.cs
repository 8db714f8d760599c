/*
 * Backs the list of employees attached to an incident report: it loads the mapped persons, lets
 * the user add, remove and sign for entries, and sizes the accordion that shows them. Three
 * collections are kept: the bindable EmployeeList, the static EmpList filled only at load, and the
 * shared DataModel.AddEmployeeList that every add, remove and signature updates. CheckForChanges
 * compares the last two to tell whether anything changed since loading. Static actions connect
 * this model to other pages: LoadEmployeeDataAction starts the load,
 * EmployeeClosedView.EmployeeDataLoadAction brings in new persons, and SignaturePage.SaveAction
 * returns a saved signature file name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Components.Signature.Views;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    public class EmployeeOpenedViewModel : BaseViewModel
    {
        #region Fields
      
        /// <summary>
        /// Static list of the persons as loaded by LoadData, which CheckForChanges compares against
        /// the working list; it is replaced with an empty collection by each new instance.
        /// </summary>
        public static ObservableCollection<Person> EmpList { get; set; }
        string _name;
        string _contactNumber;
        ObservableCollection<Person> _employeeList;
        Person _employeeSelected;
        double _listHeight;
        bool _isRemoveEnabled;
        /// <summary>
        /// Person whose signature row was tapped last, kept so SaveSign knows which entry receives
        /// the file name.
        /// </summary>
        Person _signPerson;
        #endregion
        public ICommand SignCommand { get; set; }

        #region Properties

        public bool IsRemoveEnabled
        {
            get
            {
                return _isRemoveEnabled;
            }

            set
            {
                if (_isRemoveEnabled != value)
                {
                    _isRemoveEnabled = value;
                    OnPropertyChanged(nameof(IsRemoveEnabled));
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string ContactNumber
        {
            get
            {
                return _contactNumber;
            }
            set
            {
                if (_contactNumber != value)
                {
                    _contactNumber = value;
                    OnPropertyChanged(nameof(ContactNumber));
                }
            }
        }

        /// <summary>
        /// List to contail the employee names.
        /// </summary>
        public ObservableCollection<Person> EmployeeList
        {
            get
            {
                return _employeeList;
            }

            set
            {
                if (_employeeList != value)
                {
                    _employeeList = value;
                    OnPropertyChanged(nameof(EmployeeList));
                }
            }
        }

        /// <summary>
        /// Get or set the selected employee.
        /// </summary>
        public Person EmployeeSelected
        {
            get
            {
                return _employeeSelected;
            }

            set
            {
                if (_employeeSelected != value)
                {
                    _employeeSelected = null;
                    OnPropertyChanged(nameof(EmployeeSelected));
                }
            }
        }

        /// <summary>
        /// Get or set the list height.
        /// </summary>
        public double ListHeight
        {
            get
            {
                return _listHeight;
            }

            set
            {
                if (_listHeight != value)
                {
                    _listHeight = value;
                    OnPropertyChanged(nameof(ListHeight));
                }
            }
        }

        /// <summary>
        /// Get or set the remove command.
        /// </summary>
        public ICommand RemoveCommand { get; set; }

        public static Action LoadEmployeeDataAction { get; set; }
        #endregion

        /// <summary>
        /// Each new instance resets the static EmpList and the shared DataModel.AddEmployeeList, so
        /// state from an earlier instance is dropped before LoadData runs again.
        /// </summary>
        public EmployeeOpenedViewModel()
        {
            RemoveCommand = new Command(OnRemoveTapped);
            SignCommand = new Command(OnSignTapped);

            EmployeeList = new ObservableCollection<Person>();
            EmpList = new ObservableCollection<Person>();
            DataModel.AddEmployeeList = new ObservableCollection<Person>();

            // Handlers are attached here and nothing in this class removes the Update handler, so
            // each instance stays subscribed to new persons from the closed view.
            EmployeeClosedView.EmployeeDataLoadAction += Update;
            LoadEmployeeDataAction += LoadData;
            IsRemoveEnabled = true;
        }

        /// <summary>
        /// Reads the persons mapped to the current incident with person type filter 1 and fills all
        /// three lists with the same new Person objects.
        /// </summary>
        public void LoadData()
        {
            var empList = IMUtil.GetMappedPersons(ReportsPageViewModel.IncidentReporting.IncidentId, new int[] { 1 });

            if (empList != null && empList.Any())
            {
                EmployeeList = new ObservableCollection<Person>();
                if (empList.Any())
                {
                    SetHeight(empList.Count(), AddIncidentDetailsPage.EmployeeAccordin);
                }
                else
                {
                    SetHeight(0, AddIncidentDetailsPage.EmployeeAccordin);
                }

                foreach (var incident in empList)
                {
                    // A missing PersonID becomes 0 through GetValueOrDefault, and a null or empty
                    // signature becomes an empty string, which OnSignTapped reads as "not signed
                    // yet".
                    var temp = new Person { FullName = incident.NonEmployeeName, Phone = incident.NonEmployeePhone, PersonID = incident.PersonID.GetValueOrDefault(), PersonTypeID = incident.PersonTypeID, SignName = string.IsNullOrEmpty(incident.Signature) ? string.Empty : incident.Signature, MapID = incident.MappingID };
                    DataModel.AddEmployeeList.Add(temp);
                    EmpList.Add(temp);
                    // The "-" placeholder is set after the person is added to the other two lists,
                    // so only the displayed data is meant to show it.
                    if (string.IsNullOrEmpty(temp.Phone))
                    {
                        temp.Phone = "-";
                    }
                    EmployeeList.Add(temp);
                }

                // Sorting builds a new collection, and the EmployeeList setter then raises
                // PropertyChanged so the view rebinds to it.
                EmployeeList = new ObservableCollection<Person>(EmployeeList.OrderBy(i => i.FullName).ToList());
            }

            // Removing and signing are allowed only while the incident status id is below 2;
            // OnSignTapped reuses this flag to decide whether signing is possible.
            if (ReportsPageViewModel.IncidentReporting.IncidentStatusID < 2)
            {
                IsRemoveEnabled = true;
            }
            else
            {
                IsRemoveEnabled = false;
            }

            // The handler removes itself, so a later call of LoadEmployeeDataAction does not run
            // this load again unless it is attached again.
            LoadEmployeeDataAction -= LoadData;
        }

        /// <summary>
        /// Entries that are not signed open the signature page, or show an alert once editing is
        /// off; signed entries open a popup showing the stored signature.
        /// </summary>
        private async void OnSignTapped(object obj)
        {
            // The save action is cleared before SaveSign is attached, so only one handler runs
            // when the signature page saves.
            if (SignaturePage.SaveAction != null)
            {
                SignaturePage.SaveAction = null;
            }
            SignaturePage.SaveAction += SaveSign;
            // The tapped Image carries the Person as its binding context, which is how the row is
            // identified.
            _signPerson = (obj as Image).BindingContext as Person;
            if (string.IsNullOrEmpty(_signPerson.SignName))
            {
                if (IsRemoveEnabled)
                {
                    MainMasterDetailPage.PushPageAction?.Invoke(new SignaturePage());
                }
                else
                {
                    await Alert.ShowAlertAsync("Add Signature", "You cannot add signature", "OK");
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new SignaturePopup(), true);
                // The entry is looked up again in AddEmployeeList with ==, and its stored
                // signature name and full name are passed to the popup.
                SignaturePopupViewModel.ShowImageAction?.Invoke(DataModel.AddEmployeeList.FirstOrDefault(i => i == _signPerson).SignName, DataModel.AddEmployeeList.FirstOrDefault(i => i == _signPerson).FullName);
            }
        }

        /// <summary>
        /// Returns true when the working list differs from the loaded snapshot: a different count
        /// (any add or remove), a loaded person no longer present, or a signature name containing
        /// "_Sign.jpg". Returns false if either list is null.
        /// </summary>
        public static bool CheckForChanges()
        {
            if (IncidentManager.Models.DataModel.AddEmployeeList == null || EmpList == null) { return false; }
            if (EmpList.Count() != IncidentManager.Models.DataModel.AddEmployeeList.Count()) { return true; }

            foreach (var emp in EmpList)
            {
                if (IncidentManager.Models.DataModel.AddEmployeeList.Contains(emp))
                {
                    // Signature names loaded from the record are reported as unchanged unless they
                    // contain the "_Sign.jpg" marker.
                    if (!IncidentManager.Models.DataModel.AddEmployeeList.FirstOrDefault(i => i == emp).SignName.Contains("_Sign.jpg"))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the row from the view, deletes its signature file under AppSettings.PicturesPath
        /// if one is named, and drops the entry from the working list. Any failure is logged and
        /// not rethrown.
        /// </summary>
        private void OnRemoveTapped(object obj)
        {
            try
            {
                var tempImgBind = (obj as Image).BindingContext as Person;
                EmployeeList.Remove(tempImgBind);
                // The working-list entry is found by PersonID, so the first entry with that id is
                // the one used, for example two persons both loaded with id 0.
                if (!string.IsNullOrEmpty(IncidentManager.Models.DataModel.AddEmployeeList.FirstOrDefault(i => i.PersonID == tempImgBind.PersonID).SignName))
                {
                    File.Delete(Path.Combine(AppSettings.PicturesPath, IncidentManager.Models.DataModel.AddEmployeeList.FirstOrDefault(i => i.PersonID == tempImgBind.PersonID).SignName));
                }

                IncidentManager.Models.DataModel.AddEmployeeList.Remove(IncidentManager.Models.DataModel.AddEmployeeList.FirstOrDefault(i => i.PersonID == tempImgBind.PersonID));
                SetHeight(EmployeeList.Count(), AddIncidentDetailsPage.EmployeeAccordin);
            }
            catch (Exception ex)
            {
                Logger.LogException("EmployeeOpenedViewModel", "OnRemoveTapped", ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles a person added from the closed view: its signature is cleared so it starts
        /// unsigned, and it is added to the working list but not to EmpList, which makes
        /// CheckForChanges report a change.
        /// </summary>
        void Update(Person person)
        {
            person.SignName = string.Empty;
            DataModel.AddEmployeeList.Add(person);

            if (string.IsNullOrEmpty(person.Phone))
            {
                person.Phone = "-";
            }

            EmployeeList.Add(person);
            SetHeight(EmployeeList.Count(), AddIncidentDetailsPage.EmployeeAccordin);

            EmployeeList = new ObservableCollection<Person>(EmployeeList.OrderBy(i => i.FullName).ToList());
        }

        /// <summary>
        /// Rows are 50 units tall, and the accordion's scroll area stops growing after two rows.
        /// Example: 1 person gives ListHeight 50 and a scroll size of 50; 5 persons give ListHeight
        /// 250 and a scroll size of 100.
        /// </summary>
        private void SetHeight(double count, CaseListControl accordin)
        {
            try
            {
                if (count > 0)
                {
                    ListHeight = count * 50;

                    if (count <= 2)
                    {
                        accordin.ScrollSize(count * 50);
                    }
                    else
                    {
                        accordin.ScrollSize(100);
                    }
                }

                // With no persons, ListHeight is left unchanged; in that case, or when the
                // accordion is closed, OnCellTouchUpInside(0) is called on the accordion.
                if (count <= 0 || !accordin.IsOpen)
                {
                    accordin.OnCellTouchUpInside(0);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("EmployeeOpenedViewModel", "SetHeight", ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Called through SignaturePage.SaveAction. It writes the saved file name to the
        /// working-list entry and to the displayed entry for the same person, then closes the
        /// signature page.
        /// </summary>
        public void SaveSign(string filename)
        {
            DataModel.AddEmployeeList.FirstOrDefault(i => i == _signPerson).SignName = filename;
            EmployeeList.FirstOrDefault(i => i == DataModel.AddEmployeeList.FirstOrDefault(a => a == _signPerson)).SignName = filename;
            MainMasterDetailPage.PopPageAction?.Invoke();
        }
    }
}
