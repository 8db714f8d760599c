/*
 * Edits the location part of the incident shared as ReportsPageViewModel.IncidentReporting: it
 * copies the stored address, country, site and building into bindable fields, lets the user type
 * them or load a chosen building, and writes them back through IMUtil.UpdateIncident. Static
 * members tie it to other code: IsChanged records edits, DataLoadAction exposes
 * LoadDataOfBuilding, UpdateData with BackOperation saves on back, and IsLocationInProgress
 * reports an unfinished step. UpdateDatabase is the only place this class saves, and the static
 * _isBackPressed flag decides whether it validates and pushes the photo page or saves without
 * checks and pops. LocationPage.IsDisableNext guards Next against repeat taps and also picks push
 * or pop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using static Eldavel.Mobile.Shared.AppSettings;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Views;
using IncidentManager.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Windows.Input;

namespace IncidentManager.ViewModels
{
    public class LocationPageViewModel : BaseViewModel
    {
        private string _addressText;
        private string _streetNameText;
        private string _townText;
        private string _countryText;
        private SysCountryCode _country;
        private string _postCodeText;
        private ObservableCollection<SysCountryCode> _countries;
        private bool _isEnabled;
        private string _incidentDesc;
        /// <summary>
        /// Backing value of IsFieldEnabled; false locks manual address entry after a building is
        /// loaded, or when the incident is Closed or already has a building.
        /// </summary>
        public bool _isFieldEnabled { get; set; }
        /// <summary>
        /// When true, UpdateDatabase skips the address, street, town and country checks on Next;
        /// UpdateDatabase recomputes it from the Building and Site ids before reading it.
        /// </summary>
        private bool _isBuildingAvailable;
        private bool _isAddSiteEnabled;
        /// <summary>
        /// Static, so shared by every instance: each bound text setter and Country set it true, and
        /// LoadData, the constructor and a finished save reset it.
        /// </summary>
        public static bool IsChanged { get; set; }
        public static Action UpdateData { get; set; }
        /// <summary>
        /// Static flag read by UpdateDatabase: true makes the save skip validation and pop instead
        /// of push. BackOperation sets it, and OnNextTapped and a finished save clear it.
        /// </summary>
        private static bool _isBackPressed;
        /// <summary>
        /// Reset by the constructor and set true only on the back path of UpdateDatabase, to mark a
        /// location step left with required values missing.
        /// </summary>
        public static bool IsLocationInProgress { get; set; }
        /// <summary>
        /// Handed to the confirmation alert; Clear casts its argument to bool, so the callback must
        /// receive a boxed bool.
        /// </summary>
        private Action<object> _clearAction { get; set; }

        public SysCountryCode Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged(nameof(Country));
                    IsChanged = true;
                }
            }
        }
        public ObservableCollection<SysCountryCode> Countries
        {
            get { return _countries; }
            set
            {
                if (_countries != value)
                {
                    _countries = value;
                    OnPropertyChanged(nameof(Countries));
                }
            }
        }

        public ICommand NextCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand OrganisationCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public static Action<Building, Site> DataLoadAction { get; set; }

        public Site Site { get; set; }
        public Building Building { get; set; }
        public string AddressText { 
            // The text getters turn null into an empty string, so ClearClicked can compare against
            // string.Empty and validation never sees null.
            get { return _addressText ?? string.Empty; }
            set {

                if(_addressText != value)
                {
              
                    _addressText = value;
                    OnPropertyChanged(nameof(AddressText));
                    IsChanged = true;
                }
            }
        }
        public string StreetNameText
        {
            get { return _streetNameText ?? string.Empty; }
            set
            {
                if (_streetNameText != value)
                {
                    _streetNameText = value;
                    OnPropertyChanged(nameof(StreetNameText));
                    IsChanged = true;
                }
            }
        }
        public string TownText
        {
            get { return _townText ?? string.Empty; }
            set
            {
                if (_townText != value)
                {
                    _townText = value;
                    OnPropertyChanged(nameof(TownText));
                    IsChanged = true;
                }
            }
        }
        public string CountryText
        {
            get { return _countryText ?? string.Empty; }
            set
            {
                if (_countryText != value)
                {
                    _countryText = value;
                    OnPropertyChanged(nameof(CountryText));
                    IsChanged = true;
                }
            }
        }

        public string PostCodeText
        {
            get { return _postCodeText ?? string.Empty; }
            set
            {
                if (_postCodeText != value)
                {
                    _postCodeText = value;
                    OnPropertyChanged(nameof(PostCodeText));
                    IsChanged = true;
                }
            }
        }

        public bool IsFieldEnabled
        {
            get { return _isFieldEnabled; }
            set
            {
                if(_isFieldEnabled != value)
                {
                    _isFieldEnabled = value;
                    OnPropertyChanged(nameof(IsFieldEnabled));
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if(_isEnabled != value)
                {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsAddSiteEnabled
        {
            get { return _isAddSiteEnabled; }
            set
            {
                if (_isAddSiteEnabled != value)
                {
                    _isAddSiteEnabled = value;
                    OnPropertyChanged(nameof(IsAddSiteEnabled));
                }
            }
        }

        public string IncidentDesc
        {
            get { return _incidentDesc ?? string.Empty; }
            set
            {
                if (_incidentDesc != value)
                {
                    _incidentDesc = value;
                    OnPropertyChanged(nameof(IncidentDesc));
                    IsChanged = true;
                }
            }
        }
        /// <summary>
        /// UpdateData is cleared before this instance subscribes, so BackOperation saves only
        /// through the newest view model. DataLoadAction likewise holds only the newest view model's
        /// handler.
        /// </summary>
        public LocationPageViewModel()
        {
            // Editable by default; LoadData narrows this from the incident's status and stored
            // building.
            IsFieldEnabled = true;
            OrganisationCommand = new Command(OnOrganisationClicked);
            NextCommand = new Command(OnNextTapped);
            ClearCommand = new Command(ClearClicked);
            BackCommand = new Command(OnBackTapped);
            DataLoadAction =LoadDataOfBuilding;
            if (UpdateData != null)
            {
                UpdateData = null;
            }
            if (_clearAction != null)
            {
                _clearAction = null;
            }
            // Clear is subscribed with += after the null reset, so the delegate holds exactly one
            // handler.
            _clearAction += Clear;
            UpdateData += UpdateDatabase;
            LoadData();
            // LoadData's own reset is skipped when it throws, so IsChanged is cleared here too;
            // values loaded through the setters are not user edits.
            IsChanged = false;
            IsLocationInProgress = false;
        }

        private void OnBackTapped(object obj)
        {
           // Goes through the static BackOperation, so the save runs through UpdateData, which
           // holds the newest instance's UpdateDatabase.
           BackOperation();
        }

        private void LoadData()
        {
            try
            {
                // Without a cached country list nothing is read from the incident: the fields stay
                // empty and both enable flags are set true.
                var countries = IMUtil.Countries;
                if (countries != null)
                {
                    Countries = new ObservableCollection<SysCountryCode>(countries);
                    if(!string.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting?.CountryCode))
                    {
                        // FirstOrDefault leaves Country null when the stored code is not in the
                        // list, which later fails the country check on Next unless a building is
                        // set.
                        Country = Countries.FirstOrDefault(i => i.CountryCode == ReportsPageViewModel.IncidentReporting?.CountryCode);
                        _isBuildingAvailable = true;
                    }
                    else
                    {
                        _isBuildingAvailable = false;
                    }
                    
                    // Placeholder objects keep Site and Building non-null. The Site carries the
                    // stored RegionID (the chosen site's id) as its SiteID.
                    Site = new Site() { SiteID = ReportsPageViewModel.IncidentReporting?.RegionID ?? 0 };
                    Building = new Building() { BuildingID = ReportsPageViewModel.IncidentReporting?.BuildingID ?? 0 };

                    // Only non-empty stored values are copied, so a blank stored field leaves the
                    // bound value null, which the getters expose as empty.
                    if (!String.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting?.IncidentDesc))
                    {
                        IncidentDesc = ReportsPageViewModel.IncidentReporting?.IncidentDesc;
                    }

                    if (!string.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting?.IncidentLocation))
                    {
                        AddressText = ReportsPageViewModel.IncidentReporting?.IncidentLocation;
                    }

                    if (!string.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting?.PostCode))
                    {
                        PostCodeText = ReportsPageViewModel.IncidentReporting?.PostCode;
                    }

                    if (!string.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting.Street))
                    {
                        StreetNameText = ReportsPageViewModel.IncidentReporting?.Street;
                    }

                    if (!string.IsNullOrEmpty(ReportsPageViewModel.IncidentReporting?.Town))
                    {
                        TownText = ReportsPageViewModel.IncidentReporting?.Town;
                    }

                    // Manual entry is allowed only for an incident that is not Closed and has no
                    // stored building. Example: a status other than Closed with BuildingID 12
                    // gives false; BuildingID null counts as 0 and gives true.
                    IsFieldEnabled = ReportsPageViewModel.IncidentReporting.IncidentStatusID != (int)IncidentStatus.Closed && (ReportsPageViewModel.IncidentReporting.BuildingID ?? 0) == 0;

                    IsEnabled = !(ReportsPageViewModel.IncidentReporting.IncidentStatusID == (int)IncidentStatus.Closed);
                    // Adding a site needs an incident that is not Closed and at least one cached
                    // site; a null or empty IMUtil.Sites disables it.
                    IsAddSiteEnabled = ReportsPageViewModel.IncidentReporting.IncidentStatusID != (int)IncidentStatus.Closed && IMUtil.Sites != null && IMUtil.Sites.Any();
                }
                else
                {
                    IsFieldEnabled = true;
                    IsEnabled = true;
                }
                // The setters above mark IsChanged, so it is reset once loading ends.
                IsChanged = false;
            }
            catch (Exception ex)
            {
                Logger.LogException("LocationPageViewModel", "LoadData", ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private async void ClearClicked(object obj)
        {
            try
            {
                // Asks only when one of the five address texts is non-empty; a selected Country or
                // a description alone brings no prompt.
                if (AddressText != string.Empty || StreetNameText != string.Empty || TownText != string.Empty || CountryText != string.Empty || PostCodeText != string.Empty)
                {
                    await Alert.ShowConfirmationAlertAsync("Clear Site", "Do you want to clear the site information?", _clearAction,true,"YES","NO");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("LocationPageVieModel", "ClearClicked", ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private void Clear(object obj)
        {
            // Acts only when the alert passes true. It clears the address texts and drops
            // Building, Site and Country but keeps the description, so the next save finds no ids
            // and stores 0 for both.
            if ((bool)obj)
            {
                IsFieldEnabled = true;
                AddressText = StreetNameText = TownText = CountryText = PostCodeText = string.Empty;
                Building = null;
                Site = null;
                Country = null;
                _isBuildingAvailable = false;
            }
        }

        private void LoadDataOfBuilding(Building building, Site site)
        {
                // Joins the two trimmed address lines with a space. Example: "12 High St " and
                // "Unit 4" give "12 High St Unit 4"; if both are null the result is a single
                // space.
                AddressText = building.AddressLine1?.Trim() +" "+ building.AddressLine2?.Trim();
                StreetNameText = building.AddressLine2?.Trim();
                TownText = building.City?.Trim();

            if (!string.IsNullOrEmpty(site.CountryCode))
            {
                // Looks up the site's code through IMUtil.GetCountryName and selects the entry of
                // Countries with the same code; the loop does not stop at a match, so the last
                // matching entry wins, and no match leaves Country unchanged.
                var countryCode = IMUtil.GetCountryName(site.CountryCode).FirstOrDefault();
                for (int i = 0; i < Countries.Count; i++)
                {
                    if (Countries[i].CountryCode == countryCode.CountryCode)
                    {
                        Country = Countries[i];
                    }
                }
            }

            PostCodeText = building.Postcode?.Trim();
            StreetNameText = building.AddressLine2?.Trim();
            TownText = building.City?.Trim();
            // Loading a building locks manual entry; Clear turns it back on.
            IsFieldEnabled = false;
            Building = building;
            Site = site;
        }

        private async void OnOrganisationClicked(object obj)
        {
                try
                {
                    // Opens AddBuildingInfoPopup on the Rg.Plugins popup stack with animation;
                    // this method awaits only the push, not a selection.
                    await PopupNavigation.Instance.PushAsync(new AddBuildingInfoPopup(), true);
                }
                catch (Exception ex)
                {
                    Logger.LogException("LocationPageViewModel", "OnOrganisationClicked", ex.Message, ex, ex.StackTrace, true, false);
                }
        }

        private void OnNextTapped(object obj)
        {
            try
            {
                // LocationPage.IsDisableNext blocks repeated taps while a save runs; every
                // validation failure and exception sets it back to false, while a valid save
                // leaves it true.
                if (LocationPage.IsDisableNext)
                    return;

                LocationPage.IsDisableNext = true;
                // Cleared here so a Next always validates, even if an earlier back save ended
                // before its own reset.
                _isBackPressed = false;
                UpdateDatabase();
            }
            catch (Exception ex)
            {
                Logger.LogException("LocationPageViewModel", "OnNextTapped", ex.Message, ex, ex.StackTrace, true, false);
                LocationPage.IsDisableNext = false;
            }
        }

        private async void UpdateDatabase()
        {
            try
            {
                // Either id above 0 keeps both the building and site ids and sets
                // _isBuildingAvailable; otherwise both are stored as 0. Example: after Clear,
                // Building and Site are null, so BuildingID and RegionID become 0.
                if ((Building != null && Building.BuildingID > 0) || (Site != null && Site.SiteID > 0))
                {
                    ReportsPageViewModel.IncidentReporting.BuildingID = Building.BuildingID;
                    ReportsPageViewModel.IncidentReporting.RegionID = Site.SiteID;
                    _isBuildingAvailable = true;
                }
                else
                {
                    ReportsPageViewModel.IncidentReporting.BuildingID = 0;
                    ReportsPageViewModel.IncidentReporting.RegionID = 0;
                    _isBuildingAvailable = false;
                }

                if (!_isBackPressed)
                {
                    // Checks run in this order and stop at the first failure, each with one alert,
                    // Next re-enabled and nothing saved. The four address checks apply only
                    // without a building, while the description is always required.
                    if (string.IsNullOrEmpty(AddressText?.Trim()) && !_isBuildingAvailable)
                    {
                        await Alert.ShowAlertAsync("Incident Location", "Please enter the location and continue.", "OK");
                        LocationPage.IsDisableNext = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(StreetNameText?.Trim()) && !_isBuildingAvailable)
                    {
                        await Alert.ShowAlertAsync("Incident Location", "Please enter the street and continue.", "OK");
                        LocationPage.IsDisableNext = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(TownText?.Trim()) && !_isBuildingAvailable)
                    {
                        await Alert.ShowAlertAsync("Incident Location", "Please enter the town and continue.", "OK");
                        LocationPage.IsDisableNext = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(Country?.CountryCode) && !_isBuildingAvailable)
                    {
                        await Alert.ShowAlertAsync("Incident Location", "Please choose the country and continue.", "OK");
                        LocationPage.IsDisableNext = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(IncidentDesc?.Trim()))
                    {
                        await Alert.ShowAlertAsync("Incident Location", "Please enter the incident description and continue.", "OK");
                        LocationPage.IsDisableNext = false;
                        return;
                    }
                }
                else
                {
                    // On back without a building, a missing postcode also marks the step in progress,
                    // though Next does not require it, as does a missing description. With a building,
                    // only the description counts.
                    if (!_isBuildingAvailable)
                    {
                        if (string.IsNullOrEmpty(AddressText?.Trim()) || string.IsNullOrEmpty(StreetNameText?.Trim()) || string.IsNullOrEmpty(TownText?.Trim()) || string.IsNullOrEmpty(Country?.CountryCode) || string.IsNullOrEmpty(PostCodeText?.Trim()) || string.IsNullOrEmpty(IncidentDesc?.Trim()))
                        {
                            IsLocationInProgress = true;
                        } 
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(IncidentDesc?.Trim()))
                        {
                            IsLocationInProgress = true;
                        }
                        else
                        {
                            IsLocationInProgress = false;
                        }
                    }
                }

                // Both paths reach here, so a back save writes the values even when they are
                // incomplete. Texts are stored trimmed, and a missing Country stores a null code.
                ReportsPageViewModel.IncidentReporting.CountryCode = Country?.CountryCode;
                ReportsPageViewModel.IncidentReporting.IncidentDesc = IncidentDesc?.Trim();
                ReportsPageViewModel.IncidentReporting.IncidentLocation = AddressText?.Trim();
                ReportsPageViewModel.IncidentReporting.PostCode = PostCodeText?.Trim();
                ReportsPageViewModel.IncidentReporting.Street = StreetNameText?.Trim();
                ReportsPageViewModel.IncidentReporting.Town = TownText?.Trim();

                // IMUtil.UpdateIncident receives the shared incident object that every field above
                // was written to.
                IMUtil.UpdateIncident(ReportsPageViewModel.IncidentReporting);

                // After a valid Next the guard is still true, so the photo page is pushed;
                // otherwise the page is popped through MainMasterDetailPage.PopPageAction.
                if (LocationPage.IsDisableNext)
                    MainMasterDetailPage.PushPageAction?.Invoke(new PhotoDetailsPage());
                else
                    MainMasterDetailPage.PopPageAction?.Invoke();

                IsChanged = false;
                _isBackPressed = false;
            }
            catch (Exception ex)
            {
                Logger.LogException("LocationPageViewModel", nameof(UpdateDatabase), ex.Message, ex, ex.StackTrace, true, false);
                LocationPage.IsDisableNext = false;
            }
        }

        /// <summary>
        /// Static so callers need no instance; with no subscribed UpdateData nothing is saved,
        /// though _isBackPressed stays set until the next Next or finished save.
        /// </summary>
        public static void BackOperation()
        {
            _isBackPressed = true;
            UpdateData?.Invoke();
        }
    }
}
