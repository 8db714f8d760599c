/*
 * Keeps the non-employee persons of the current incident for the incident details page. It loads
 * their mappings from the store, takes in persons added elsewhere, removes them, and captures or
 * shows their signatures. NonEmployeeList is bound to the page and re-sorted;
 * DataModel.AddNonEmployeeList is the shared working set; the static NonEmpList is the loaded
 * baseline that CheckForChanges compares with the working set. Entries in different collections
 * are matched by FullName and Phone. Loading and signature saving are triggered through static
 * delegates that other views invoke, and SetHeight resizes the accordion after each change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using Eldavel.Mobile.Shared.Forms.Components.Signature.Views;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    public class NonEmployeeOpenedViewModel : BaseViewModel
    {
        /// <summary>
        /// Baseline of the persons loaded from the store. It is static so CheckForChanges can
        /// compare it with the working set without an instance.
        /// </summary>
        public static ObservableCollection<Person> NonEmpList { get; set; }
        private string _name;
        private string _contactNumber;
        private ObservableCollection<Person> _nonEmployeeList;
        private Person _employeeSelected;
        private double _listHeight;
        private bool _isRemoveEnabled;
        private Person _signPerson;
        public ICommand SignCommand { get; set; }
        private string _personTypeName;
        public bool IsRemoveEnabled
        {
            get { return _isRemoveEnabled; }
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
            get { return _name; }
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
            get { return _contactNumber; }
            set
            {
                if(_contactNumber != value)
                {
                    _contactNumber = value;
                    OnPropertyChanged(nameof(ContactNumber));
                }
            }
        }

        public string PersonTypeName
        {
            get { return _personTypeName; }
            set
            {
                if (_personTypeName != value)
                {
                    _personTypeName = value;
                    OnPropertyChanged(nameof(PersonTypeName));
                }
            }
        }

        public ObservableCollection<Person> NonEmployeeList
        {
            get { return _nonEmployeeList; }
            set
            {
                if (_nonEmployeeList != value)
                {
                    _nonEmployeeList = value;
                    OnPropertyChanged(nameof(NonEmployeeList));
                }
            }
        }

        public Person EmployeeSelected
        {
            get { return _employeeSelected; }
            set
            {
                if(_employeeSelected != value)
                {
                    _employeeSelected = null;
                    OnPropertyChanged(nameof(EmployeeSelected));
                }
            }
        }

        public double ListHeight
        {
            get { return _listHeight; }
            set
            {
                if (_listHeight != value)
                {
                    _listHeight = value;
                    OnPropertyChanged(nameof(ListHeight));
                }
            }
        }

        public ICommand RemoveCommand { get; set; }

        public static Action LoadNonEmployeeDataAction { get; set; }
        public NonEmployeeOpenedViewModel()
        {
            RemoveCommand = new Command(OnRemoveTapped);
            SignCommand = new Command(OnSignTapped);
            // Persons added elsewhere arrive through this delegate. Each new view model adds one
            // more handler with +=, until ClearActions sets the delegate to null.
            EmployeeClosedView.NonEmployeeDataLoadAction += Update;
            NonEmployeeList = new ObservableCollection<Person>();
            // The baseline and the shared working set are replaced here, so each new instance
            // starts with both empty before LoadData fills them.
            NonEmpList = new ObservableCollection<Person>();
            DataModel.AddNonEmployeeList = new ObservableCollection<Person>();
            // LoadData runs when other code invokes this delegate and then unsubscribes itself at
            // its end, so a later invoke does not add the same rows again.
            LoadNonEmployeeDataAction += LoadData;
            IsRemoveEnabled = true;
        }
        private void LoadData()
        {
            // Only the non-employee types that the add popup offers are loaded. Single throws if a person type has no entry, or more than one, in
            // SysPersonTypes.
            var nonempList = IMUtil.GetMappedPersons(ReportsPageViewModel.IncidentReporting.IncidentId, DataModel.NonEmployeePersonTypes);
            var sysPersons = IMUtil.SysPersonTypes;
            if (nonempList != null && nonempList.Any())
            {
               
                    if (nonempList.Any())
                    {
                        // Sizes the accordion at one 60-unit row per loaded person.
                        SetHeight(nonempList.Count, AddIncidentDetailsPage.NonEmployeeAccordin);
                    }
                    else
                    {
                        SetHeight(0, AddIncidentDetailsPage.NonEmployeeAccordin);
                    }
                
                // Each mapping row becomes a Person with PersonID 0 and its MappingID. The same
                // instance goes into all three collections, so the baseline and the working set
                // start with identical entries. A missing signature is stored as an empty string,
                // which keeps the SignName.Contains call in CheckForChanges from meeting null.
                foreach (var emp in nonempList)
                {
                    Person person = new Person
                    {
                        FullName = emp.NonEmployeeName,
                        Phone = emp.NonEmployeePhone,
                        PersonID = 0,
                        PersonTypeID = emp.PersonTypeID,
                        PersonTypeName = sysPersons.Single(x => x.PersonTypeID == emp.PersonTypeID).PersonTypeName,
                        SignName = string.IsNullOrEmpty(emp.Signature) ? string.Empty : emp.Signature,
                        MapID = emp.MappingID
                    };
                    NonEmployeeList.Add(person);
                    DataModel.AddNonEmployeeList.Add(person);
                    NonEmpList.Add(person);
                }
                // Replacing the collection with a sorted copy (type name, then full name) raises
                // PropertyChanged, so the list redraws in order. The other two collections keep
                // load order.
                NonEmployeeList = new ObservableCollection<Person>(NonEmployeeList.OrderBy(i => i.PersonTypeName).ThenBy(x => x.FullName).ToList());
            }

            // Only a report whose status is below Closed stays editable. The same flag also
            // decides in OnSignTapped whether a signature may be added.
            if (ReportsPageViewModel.IncidentReporting.IncidentStatusID < (int)IncidentStatus.Closed)
            {
                IsRemoveEnabled = true;
            }
            else
            {
                IsRemoveEnabled = false;
            }
            LoadNonEmployeeDataAction -= LoadData;
        }

        /// <summary>
        /// SaveAction is static, so it is cleared before SaveSign is attached; otherwise an earlier
        /// person's handler would also get the saved file name. The tapped Image carries the Person
        /// in its BindingContext. With no signature, an open report goes to the signature page and
        /// a closed one gets an alert. With a signature, the popup opens and receives the file name
        /// and full name found in the working set by name and phone.
        /// </summary>
        private async void OnSignTapped(object obj)
        { 
            if (SignaturePage.SaveAction != null)
            {
                SignaturePage.SaveAction = null;
            }
            SignaturePage.SaveAction +=SaveSign;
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
                await PopupNavigation.Instance.PushAsync(new SignaturePopup());
                SignaturePopupViewModel.ShowImageAction?.Invoke(DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == _signPerson.FullName && i.Phone == _signPerson.Phone).SignName, DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == _signPerson.FullName && i.Phone == _signPerson.Phone).FullName);
            }
        }



        /// <summary>
        /// Takes a person added elsewhere and clears its signature. The list gets a copy while the
        /// original goes into the working set, so the two are separate objects kept in step by
        /// FullName and Phone matching, as in SaveSign. The new person is not in NonEmpList, so
        /// CheckForChanges then sees different counts.
        /// </summary>
        private void Update(Person person)
        {
            person.SignName = string.Empty;
            NonEmployeeList.Add(new Person
            {
                FullName = person.FullName,
                Phone = person.Phone,
                SignName = person.SignName,
                PersonTypeID = person.PersonTypeID,
                PersonTypeName = person.PersonTypeName
            });
            DataModel.AddNonEmployeeList.Add(person);
            if (NonEmployeeList.Count > 0)
            {
                SetHeight(NonEmployeeList.Count, AddIncidentDetailsPage.NonEmployeeAccordin);
            }
            NonEmployeeList = new ObservableCollection<Person>(NonEmployeeList.OrderBy(i => i.PersonTypeName).ThenBy(x => x.FullName).ToList());
        }

        /// <summary>
        /// Removes the tapped row from the shown list by reference and deletes its signature file
        /// from PicturesPath if one is recorded. It then drops the working-set entry matched by
        /// name and phone. If no entry matches, the lookup returns null, the next access throws,
        /// and the exception is logged after the row has already left the list.
        /// </summary>
        private void OnRemoveTapped(object obj)
        {
            try
            {
                var bind = (obj as Image).BindingContext as Person;
                NonEmployeeList.Remove(bind);
                if(!string.IsNullOrEmpty(DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == bind.FullName && i.Phone == bind.Phone).SignName))
                {
                    File.Delete(Path.Combine(AppSettings.PicturesPath, DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == bind.FullName && i.Phone == bind.Phone).SignName));
                }
                DataModel.AddNonEmployeeList.Remove(DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == bind.FullName && i.Phone == bind.Phone));
                SetHeight(NonEmployeeList.Count, AddIncidentDetailsPage.NonEmployeeAccordin);
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnRemoveTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Each row counts 60 units. For 2 rows, ListHeight and the scroll size are both 120; for 5
        /// rows, ListHeight is 300 but the scroll size is 100. A count of 0 leaves ListHeight at
        /// its last value. When the count is 0 or the accordion is closed, the accordion's cell
        /// handler is called for index 0.
        /// </summary>
        private void SetHeight(double count, CaseListControl accordin)
        {
            if (count != 0)
            {
                ListHeight = count * 60;
                if (count <= 2)
                {
                    accordin.ScrollSize(count * 60);
                }
                else
                {
                    accordin.ScrollSize(100);
                }
            }
            if (count == 0 || !accordin.IsOpen)
            {
                accordin.OnCellTouchUpInside(0);
            }
        }

        /// <summary>
        /// Returns false if either list is null and true if their counts differ. Otherwise it
        /// returns true at the first baseline person that is not in the working set or whose
        /// SignName contains "_Sign.jpg". So false means every baseline person is still present and
        /// none has such a signature.
        /// </summary>
        public static bool CheckForChanges()
        {
            if (DataModel.AddNonEmployeeList == null || NonEmpList == null)
            {
                return false;
            }
            if (NonEmpList.Count() != DataModel.AddNonEmployeeList.Count())
            {
                return true;
            }
            foreach (Person emp in NonEmpList)
            {
                if (DataModel.AddNonEmployeeList.Contains(emp))
                {
                    if (!DataModel.AddNonEmployeeList.FirstOrDefault(i => i == emp).SignName.Contains("_Sign.jpg"))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called through SignaturePage.SaveAction with the saved file name. It writes the name to
        /// the working-set entry and to the shown-list entry, both matched by the name and phone of
        /// the person tapped in OnSignTapped, then pops the signature page.
        /// </summary>
        public void SaveSign(string filename)
        {
            DataModel.AddNonEmployeeList.FirstOrDefault(i => i.FullName == _signPerson.FullName && i.Phone == _signPerson.Phone).SignName = filename;
            var empdata = DataModel.AddNonEmployeeList.FirstOrDefault(a => a.FullName == _signPerson.FullName && a.Phone == _signPerson.Phone);
            NonEmployeeList.FirstOrDefault(i => i.Phone == empdata.Phone && i.FullName == empdata.FullName).SignName = filename;
            MainMasterDetailPage.PopPageAction?.Invoke();
        }

    }
}
