/*
 * Lists the stored incidents as IncidentItem rows. LoadData builds them through ToItem from
 * IMUtil.Incidents, with type names looked up by ID, and runs at construction and after each
 * delete. Tapping a row asks whether to edit or preview it. Both answers set the static
 * IncidentReporting; edit opens AddIncidentDetailsPage and makes the incident the sync service's
 * current item, while preview pushes PreviewPage. Add opens a new in-progress incident the same
 * way, guarded against double taps by ReportsPage.IsDisableAdd.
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
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// One row of the reports list.
    /// </summary>
    public class IncidentItem
    {
        public IncidentReporting Incident { get; set; }
        public string Name { get; set; }
        public string IncidentTypeName { get; set; }
        public string Date { get; set; }
        public string PeopleCount { get; set; }
        public double LabelSize { get; set; }
        public string ProgressImage { get; set; }

        /// <summary>
        /// LabelSize is left out because it follows from PeopleCount. A null other throws.
        /// </summary>
        public bool HasSameContent(IncidentItem other)
        {
            return Name == other.Name && IncidentTypeName == other.IncidentTypeName && Date == other.Date && PeopleCount == other.PeopleCount && ProgressImage == other.ProgressImage;
        }
    }

    /// <summary>
    /// The stored incidents. The incident opened from here, or added, is the static
    /// IncidentReporting that every step of the incident pages reads and writes.
    /// </summary>
    public class ReportsPageViewModel : BaseViewModel
    {
        private ObservableCollection<IncidentItem> _incidentList;
        private IncidentItem _incident;
        private bool _isEmptyLabelVisible;
        private bool _isDataVisible;

        public static IncidentReporting IncidentReporting { get; set; }

        public ICommand AddCommand { get; set; }
        public ICommand GridCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public ObservableCollection<IncidentItem> IncidentList
        {
            get => _incidentList;
            set
            {
                // There is no equality check, because this is used to swap in a whole new
                // collection.
                _incidentList = value;
                OnPropertyChanged(nameof(IncidentList));
            }
        }

        public IncidentItem Incident
        {
            get => _incident;
            set
            {
                if (_incident != value)
                {
                    _incident = value;
                    OnPropertyChanged(nameof(Incident));
                }
            }
        }

        public bool IsEmptyLabelVisible
        {
            get => _isEmptyLabelVisible;
            set
            {
                if (_isEmptyLabelVisible != value)
                {
                    _isEmptyLabelVisible = value;
                    OnPropertyChanged(nameof(IsEmptyLabelVisible));
                }
            }
        }

        public bool IsDataVisible
        {
            get => _isDataVisible;
            set
            {
                if (_isDataVisible != value)
                {
                    _isDataVisible = value;
                    OnPropertyChanged(nameof(IsDataVisible));
                }
            }
        }

        public ReportsPageViewModel()
        {
            AddCommand = new Command(OnAddTapped);
            GridCommand = new Command(OnRowTapped);
            DeleteCommand = new Command(OnDeleteTapped);
            LoadData();
        }

        /// <summary>
        /// Reads the incidents again; runs each time the list appears. When the same incidents are
        /// listed, only the rows that changed are replaced, so just those rows are redrawn.
        /// </summary>
        public void LoadData()
        {
            try
            {
                // While the list is shown no incident is current; Open sets the ID again.
                SyncService.Instance.CurrentItemId = null;
                // Duplicate incident type IDs make ToDictionary throw. The catch then logs the
                // error and the list stays as it was.
                var types = IMUtil.IncidentTypes?.ToDictionary(t => t.IncidentTypeID, t => t.IncidentTypeName);
                var items = (IMUtil.Incidents ?? new System.Collections.Generic.List<IncidentReporting>()).Select(i => ToItem(i, types)).ToList();
                // Example: shown IDs [3, 5] against loaded [3, 5] updates the rows in place,
                // replacing by index. Loaded [5, 3] or [3] builds a new collection instead.
                if (IncidentList != null && IncidentList.Select(i => i.Incident.IncidentId).SequenceEqual(items.Select(i => i.Incident.IncidentId)))
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (!IncidentList[i].HasSameContent(items[i]))
                        {
                            IncidentList[i] = items[i];
                        }
                    }
                }
                else
                {
                    IncidentList = new ObservableCollection<IncidentItem>(items);
                }
                IsDataVisible = items.Any();
                IsEmptyLabelVisible = !IsDataVisible;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(LoadData), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private static IncidentItem ToItem(IncidentReporting incident, System.Collections.Generic.Dictionary<int, string> types)
        {
            // Counts the people mapped under type IDs 1 to 6; a null result counts as 0.
            var people = IMUtil.GetMappedPersons(incident.IncidentId, new[] { 1, 2, 3, 4, 5, 6 })?.Count ?? 0;
            string typeName = null;
            // typeName stays null when types is null or the ID is not in it.
            types?.TryGetValue(incident.IncidentTypeID, out typeName);
            // An empty location names the row by ID, so incident 12 shows "Incident 12". The Trim
            // removes the trailing space left by a missing time. A count of 9 gives font size 14,
            // and 10 gives 11.
            return new IncidentItem
            {
                Incident = incident,
                Name = string.IsNullOrEmpty(incident.IncidentLocation) ? "Incident " + incident.IncidentId : incident.IncidentLocation,
                IncidentTypeName = typeName,
                Date = $"{incident.IncidentDate} {incident.IncidentTime}".Trim(),
                PeopleCount = people.ToString(),
                // Two digits need a smaller font to fit the badge.
                LabelSize = people < 10 ? 14 : 11,
                ProgressImage = incident.IncidentStatusID == (int)IncidentStatus.Closed ? Constants.IMG_PROPERTYCOMPLETE : Constants.IMG_PROPERTYINPROGRESS
            };
        }

        private void OnAddTapped(object obj)
        {
            // A second tap while the flag is set does nothing, so a fast double tap opens only one
            // page.
            if (ReportsPage.IsDisableAdd)
            {
                return;
            }
            ReportsPage.IsDisableAdd = true;
            Open(new IncidentReporting { IncidentStatusID = (int)IncidentStatus.InProgress });
        }

        /// <summary>
        /// Asks whether to edit the incident or view its report.
        /// </summary>
        private async void OnRowTapped(object obj)
        {
            var item = (obj as BindableObject)?.BindingContext as IncidentItem;
            if (item == null)
            {
                return;
            }
            // The answer arrives as an object; true means edit. IncidentReporting is set before
            // either branch, because PreviewPage reads it to build the report.
            await Alert.ShowEditAlertAsync(Constants.HEADING_VIEWEXIT, Constants.MSG_EDITINCIDENT, answer =>
            {
                IncidentReporting = item.Incident;
                if ((bool)answer)
                {
                    Open(item.Incident);
                }
                else
                {
                    MainMasterDetailPage.PushPageAction?.Invoke(new PreviewPage());
                }
            });
        }

        private void Open(IncidentReporting incident)
        {
            IncidentReporting = incident;
            // An IncidentId of 0 leaves no current sync item.
            SyncService.Instance.CurrentItemId = incident.IncidentId == 0 ? (int?)null : incident.IncidentId;
            MainMasterDetailPage.PushPageAction?.Invoke(new AddIncidentDetailsPage());
        }

        private async void OnDeleteTapped(object obj)
        {
            var item = (obj as BindableObject)?.BindingContext as IncidentItem;
            if (item == null)
            {
                return;
            }
            // Only a true answer deletes; any other answer leaves the incident.
            await Alert.ShowConfirmationAlertAsync(Constants.HEADING_DELETEINCIDENT, Constants.MSG_DELETEINCIDENT, answer =>
            {
                if ((bool)answer)
                {
                    Delete(item.Incident);
                }
            });
        }

        private void Delete(IncidentReporting incident)
        {
            try
            {
                // If the delete throws, the error is logged and the list is not reloaded.
                IMUtil.DeleteIncident(incident.IncidentId);
                LoadData();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(Delete), ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
