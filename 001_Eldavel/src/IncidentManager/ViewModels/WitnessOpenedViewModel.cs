using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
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
    /// <summary>
    /// The witnesses of the current incident, in the accordion of WitnessPage: adds, removes and
    /// signs them. WitnessList is what the list shows; DataModel.AddWitnessList is the working
    /// copy that WitnessPageViewModel saves. Both hold the same Person instances.
    /// </summary>
    public class WitnessOpenedViewModel : BaseViewModel
    {
        private ObservableCollection<Person> _witnessList;
        private Person _witnessSelected;
        private double _listHeight;
        private bool _isRemoveEnabled;
        private Person _signPerson;

        /// <summary>
        /// Invoked by WitnessPage once the accordion is built; loads the stored witnesses once.
        /// </summary>
        public static Action LoadWitnessAction { get; set; }

        /// <summary>
        /// Invoked by WitnessPageViewModel when the incident is completed, so the section stops
        /// offering remove on the page still shown.
        /// </summary>
        internal static Action DisableEditingAction { get; set; }

        public ICommand SignCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        public ObservableCollection<Person> WitnessList
        {
            get => _witnessList;
            set
            {
                if (_witnessList != value)
                {
                    _witnessList = value;
                    OnPropertyChanged(nameof(WitnessList));
                }
            }
        }

        /// <summary>
        /// Always stores null, so a tapped row never stays selected.
        /// </summary>
        public Person WitnessSelected
        {
            get => _witnessSelected;
            set
            {
                if (_witnessSelected != value)
                {
                    _witnessSelected = null;
                    OnPropertyChanged(nameof(WitnessSelected));
                }
            }
        }

        public double ListHeight
        {
            get => _listHeight;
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
        /// Removing and adding signatures are allowed only while the incident is below Closed.
        /// </summary>
        public bool IsRemoveEnabled
        {
            get => _isRemoveEnabled;
            set
            {
                if (_isRemoveEnabled != value)
                {
                    _isRemoveEnabled = value;
                    OnPropertyChanged(nameof(IsRemoveEnabled));
                }
            }
        }

        private static bool IsIncidentOpen => (ReportsPageViewModel.IncidentReporting?.IncidentStatusID ?? 0) < (int)IncidentStatus.Closed;

        /// <summary>
        /// The static hooks are assigned, not added to: only the section on the newest WitnessPage
        /// receives witnesses and loads, so returning to the page again does not add each witness
        /// once per earlier visit.
        /// </summary>
        public WitnessOpenedViewModel()
        {
            SignCommand = new Command(OnSignTapped);
            RemoveCommand = new Command(OnRemoveTapped);
            WitnessList = new ObservableCollection<Person>();
            DataModel.AddWitnessList = new ObservableCollection<Person>();
            EmployeeClosedView.WitnessDataLoadAction = Update;
            LoadWitnessAction = LoadData;
            DisableEditingAction = () => IsRemoveEnabled = false;
            IsRemoveEnabled = IsIncidentOpen;
        }

        private void LoadData()
        {
            try
            {
                // LoadData runs once per view model.
                LoadWitnessAction = null;
                var witnesses = IMUtil.GetMappedPersons(ReportsPageViewModel.IncidentReporting.IncidentId, new[] { (int)PersonType.Witness });
                if (witnesses != null && witnesses.Any())
                {
                    foreach (var witness in witnesses)
                    {
                        var person = new Person
                        {
                            FullName = witness.NonEmployeeName,
                            Phone = witness.NonEmployeePhone,
                            PersonID = witness.PersonID.GetValueOrDefault(),
                            PersonTypeID = witness.PersonTypeID,
                            SignName = witness.Signature ?? string.Empty,
                            MapID = witness.MappingID
                        };
                        DataModel.AddWitnessList.Add(person);
                    }
                    WitnessList = new ObservableCollection<Person>(DataModel.AddWitnessList.OrderBy(i => i.FullName));
                    SetHeight(WitnessList.Count);
                }
                IsRemoveEnabled = IsIncidentOpen;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(LoadData), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Adds a witness from the add-witness popup, unsigned. Ignored once the incident is closed.
        /// </summary>
        private void Update(Person person)
        {
            if (!IsIncidentOpen)
            {
                return;
            }
            person.SignName = string.Empty;
            DataModel.AddWitnessList.Add(person);
            WitnessList = new ObservableCollection<Person>(WitnessList.Append(person).OrderBy(i => i.FullName));
            SetHeight(WitnessList.Count);
        }

        private void OnRemoveTapped(object obj)
        {
            try
            {
                var person = (obj as Image)?.BindingContext as Person;
                if (person == null || !IsRemoveEnabled || !IsIncidentOpen)
                {
                    return;
                }
                WitnessList.Remove(person);
                DataModel.AddWitnessList.Remove(person);
                // The signature picture goes with the witness; the page's save then drops the
                // stored mapping that names it.
                if (!string.IsNullOrEmpty(person.SignName))
                {
                    File.Delete(Path.Combine(AppSettings.PicturesPath, person.SignName));
                }
                SetHeight(WitnessList.Count);
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnRemoveTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// An unsigned witness opens the signature page (only while the incident is open); a
        /// signed one shows the stored signature in a popup.
        /// </summary>
        private async void OnSignTapped(object obj)
        {
            try
            {
                var person = (obj as Image)?.BindingContext as Person;
                if (person == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(person.SignName))
                {
                    if (IsRemoveEnabled && IsIncidentOpen)
                    {
                        _signPerson = person;
                        // Replaces any earlier handler, so the saved file goes to this witness only.
                        SignaturePage.SaveAction = SaveSign;
                        MainMasterDetailPage.PushPageAction?.Invoke(new SignaturePage());
                    }
                    else
                    {
                        await Alert.ShowAlertAsync(Constants.MSG_SIGNATURETITLE, Constants.MSG_CANNOTADDSIGNATURE, "OK");
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new SignaturePopup(), true);
                    SignaturePopupViewModel.ShowImageAction?.Invoke(person.SignName, person.FullName);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnSignTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Receives the file name of the signature just saved and pops the signature page.
        /// </summary>
        private void SaveSign(string fileName)
        {
            SignaturePage.SaveAction = null;
            if (_signPerson != null)
            {
                _signPerson.SignName = fileName;
                _signPerson = null;
            }
            MainMasterDetailPage.PopPageAction?.Invoke();
        }

        /// <summary>
        /// Rows are 50 high; the accordion's scroll area fits one or two rows and stops growing
        /// at 100. The accordion is opened for the first witness and closed with the last.
        /// </summary>
        private void SetHeight(int count)
        {
            try
            {
                ListHeight = count * 50;
                var accordin = WitnessPage.WitnessAccordin;
                if (accordin == null)
                {
                    return;
                }
                if (count > 0)
                {
                    accordin.ScrollSize(count <= 2 ? count * 50 : 100);
                }
                // OnCellTouchUpInside toggles the only entry.
                if (count == 0 ? accordin.IsOpen : !accordin.IsOpen)
                {
                    accordin.OnCellTouchUpInside(0);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(SetHeight), ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
