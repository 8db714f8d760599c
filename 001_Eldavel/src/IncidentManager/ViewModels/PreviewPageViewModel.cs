using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api.IncidentManager;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The report of the current incident as the server renders it. The request starts when the
    /// view model is created; IsLoading is true until the page arrives or fails.
    /// </summary>
    public class PreviewPageViewModel : BaseViewModel
    {
        private HtmlWebViewSource _reportSource;
        private bool _isLoading;

        public HtmlWebViewSource ReportSource
        {
            get => _reportSource;
            set
            {
                if (_reportSource != value)
                {
                    _reportSource = value;
                    OnPropertyChanged(nameof(ReportSource));
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        public PreviewPageViewModel()
        {
            LoadReportAsync();
        }

        /// <summary>
        /// The report data (the incident and all its people) is read here, on the caller's
        /// thread; only the blocking request runs on a worker thread. Awaiting from the UI thread
        /// brings the result back to it.
        /// </summary>
        private async void LoadReportAsync()
        {
            IsLoading = true;
            try
            {
                var incident = ReportsPageViewModel.IncidentReporting;
                var personTypes = Enum.GetValues(typeof(PersonType)).Cast<int>().ToArray();
                var data = new
                {
                    Incident = incident,
                    Persons = IMUtil.GetMappedPersons(incident.IncidentId, personTypes) ?? new List<MappedPerson>()
                }.ConvertToJson();
                var html = await Task.Run(() => new IMTaskServices().GetReportViewAsync(data));
                ReportSource = new HtmlWebViewSource { Html = html, BaseUrl = AppSettings.FileViewerUrl };
                IsLoading = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(LoadReportAsync), ex.Message, ex, ex.StackTrace, true, false);
                IsLoading = false;
                try
                {
                    await Alert.ShowAlertAsync(Constants.HEADING_REPORTPREVIEW, Constants.ALERT_CHECKINTERNETCONNECTIVITY, "OK");
                }
                catch (Exception alertEx)
                {
                    Logger.LogException(GetType().Name, nameof(LoadReportAsync), alertEx.Message, alertEx, alertEx.StackTrace, true, false);
                }
            }
        }
    }
}
