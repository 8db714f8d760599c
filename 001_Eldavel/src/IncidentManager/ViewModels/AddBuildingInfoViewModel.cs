/*
 * Backs a popup in which a site is picked from IMUtil.Sites and then one of that site's buildings.
 * Setting Site drives LoadBuildings, so each new site clears the building choice, refills
 * Buildings and shows the building picker. Done requires a building; it passes the building and
 * its site to LocationPageViewModel.DataLoadAction and then pops the popup, while Cancel only pops
 * it. Both commands share _isClosing, which is set before the pop and cleared only when an
 * exception is caught, so taps made while the popup is closing are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The site and building popup of the location step. Choosing a site lists its buildings;
    /// Done hands the building and its site to LocationPageViewModel.DataLoadAction, which fills
    /// and locks the address.
    /// </summary>
    public class AddBuildingInfoViewModel : BaseViewModel
    {
        private ObservableCollection<Site> _sites;
        private Site _site;
        private ObservableCollection<Building> _buildings;
        private Building _building;
        /// <summary>
        /// False until a site is chosen, because LoadBuildings sets it to whether Site is non-null.
        /// </summary>
        private bool _isBuildingVisible;
        /// <summary>
        /// Set once the popup starts closing, so a second tap does not pop another page.
        /// </summary>
        private bool _isClosing;
        public ICommand CancelCommand { get; set; }
        public ICommand DoneCommand { get; set; }

        public ObservableCollection<Site> Sites
        {
            get { return _sites; }
            set
            {
                if (_sites != value)
                {
                    _sites = value;
                    OnPropertyChanged(nameof(Sites));
                }
            }
        }

        /// <summary>
        /// A new site replaces the building list and clears the chosen building.
        /// </summary>
        public Site Site
        {
            get { return _site; }
            set
            {
                // Only a different site reloads the buildings, so picking the same site again
                // keeps the building already chosen.
                if (_site != value)
                {
                    _site = value;
                    OnPropertyChanged(nameof(Site));
                    // Runs after the Site notification, so bindings see the new site before the
                    // building list is replaced.
                    LoadBuildings();
                }
            }
        }

        public ObservableCollection<Building> Buildings
        {
            get { return _buildings; }
            set
            {
                if (_buildings != value)
                {
                    _buildings = value;
                    OnPropertyChanged(nameof(Buildings));
                }
            }
        }

        public Building Building
        {
            get { return _building; }
            set
            {
                if (_building != value)
                {
                    _building = value;
                    OnPropertyChanged(nameof(Building));
                }
            }
        }

        public bool IsBuildingVisible
        {
            get { return _isBuildingVisible; }
            set
            {
                if (_isBuildingVisible != value)
                {
                    _isBuildingVisible = value;
                    OnPropertyChanged(nameof(IsBuildingVisible));
                }
            }
        }

        public AddBuildingInfoViewModel()
        {
            CancelCommand = new Command(OnCancelClicked);
            DoneCommand = new Command(OnDoneClicked);
            try
            {
                // A null site list becomes an empty collection, so the picker never binds to null.
                Sites = new ObservableCollection<Site>(IMUtil.Sites ?? Enumerable.Empty<Site>());
            }
            catch (Exception ex)
            {
                // The popup still opens with no sites; with no site, no building can be chosen, so
                // Done can only show the building alert.
                Sites = new ObservableCollection<Site>();
                Logger.LogException(GetType().Name, "AddBuildingInfoViewModel", ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private void LoadBuildings()
        {
            try
            {
                // Cleared first, so a building of the previous site can never be handed over
                // together with the new site.
                Building = null;
                // With no site, IMUtil is not queried at all, and a null result from GetBuildings
                // also becomes an empty list.
                Buildings = new ObservableCollection<Building>(Site == null ? Enumerable.Empty<Building>() : IMUtil.GetBuildings(Site.SiteID) ?? Enumerable.Empty<Building>());
                // Clearing the site to null empties the list and hides the building picker again.
                IsBuildingVisible = Site != null;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the popup stays open and the user can pick again or
                // cancel.
                Logger.LogException(GetType().Name, nameof(LoadBuildings), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private async void OnDoneClicked(object obj)
        {
            // A tap arriving after Done or Cancel has started closing does nothing.
            if (_isClosing)
            {
                return;
            }
            try
            {
                // With no building chosen, _isClosing is still false, so after the alert the user
                // can choose a building and press Done again.
                if (Building == null)
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_ADDSITE, Constants.ALERT_PLEASESELECTTHEBUILDING, "OK");
                    return;
                }
                // Set before the callback and the awaited pop, so a second tap during the pop
                // returns at the check above.
                _isClosing = true;
                // The location page gets the data before the popup closes; if no callback is
                // registered, the popup simply closes.
                LocationPageViewModel.DataLoadAction?.Invoke(Building, Site);
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // The popup stays open, so it can still be closed.
                _isClosing = false;
                Logger.LogException(GetType().Name, nameof(OnDoneClicked), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private async void OnCancelClicked(object obj)
        {
            if (_isClosing)
            {
                return;
            }
            try
            {
                // Set before awaiting, for the same reason as in OnDoneClicked, so Done or Cancel
                // cannot pop a second page.
                _isClosing = true;
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // The popup stays open, so it can still be closed.
                _isClosing = false;
                Logger.LogException(GetType().Name, nameof(OnCancelClicked), ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
