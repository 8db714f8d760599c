/*
 * Backs the app's side menu. It shows the signed-in user's name, email and app version from
 * AppSettings, and turns menu taps into export, sync and sign-out actions. Navigation goes through
 * static delegates on MainMasterDetailPage, called with ?. so an unset delegate does nothing.
 * ClearActions undoes the wiring that pages and view models set up through each other's static
 * callbacks. Failures in the tap handlers are logged rather than rethrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.FileSystem;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Helpers;
using IncidentManager.Models;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    public class MainMasterDetailPageViewModel : BaseViewModel
    {
        public static bool IsInCompleteReports { get; set; }
        /// <summary>
        /// These three values are read from AppSettings each time the binding asks for them and
        /// raise no change notification, so the menu shows whatever LocalUser holds at that moment.
        /// </summary>
        public string Name => AppSettings.LocalUser.FullName;
        public string Version => "Version " + AppSettings.AppSpecificConfig.AppVersion;
        public string Email => AppSettings.LocalUser.Email;
        public ICommand SignOutCommand { get; set; }
        public ICommand SyncCommand { get; set; }
        public ICommand ExportDbCommand { get; set; }
        public MainMasterDetailPageViewModel()
        {
            SignOutCommand = new Command(OnSignOutTapped);
            SyncCommand = new Command(OnSyncCommand);
            ExportDbCommand = new Command(OnExportDbTapped);
        }

        private void OnExportDbTapped(object obj)
        {
            try
            {
                // The export is started and PresentAction runs right after it, without waiting for
                // the export to finish.
                ExportFiles.ExportDataAsync();
                MainMasterDetailPage.PresentAction?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnExportDbTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private void OnSyncCommand(object obj)
        {
            try
            {
                // A new SyncPage is built on every tap and pushed through the page's static push
                // delegate.
                MainMasterDetailPage.PushPageAction?.Invoke(new SyncPage());
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnSyncCommand), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private async void OnSignOutTapped(object obj)
        {
            try
            {
                // PresentAction runs before sign-out starts. If SignOut.StartAsync throws, the
                // catch hides the loading page through the ILoading service, in case one was
                // shown, and then logs the error.
                MainMasterDetailPage.PresentAction?.Invoke();
                await SignOut.StartAsync();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoading>().HideLoadingPage();
                Logger.LogException(GetType().Name, nameof(OnSignOutTapped), ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        private async Task ClearAsync()
        {
            await AccountService.MobileLogoffAsync();
            AppSettings.ClearDown();
            AccountData.RemoveLocalUser();
            SyncService.Instance.Dispose();
            File.Delete(AppSettings.DbPath);
        }

        /// <summary>
        /// Sets to null the static delegates that views and view models attach to each other, often
        /// with +=. Because they are static they outlive the instances that registered them, and
        /// handlers would pile up across visits without this reset. Passing false keeps the four
        /// MainMasterDetailPage navigation delegates and clears only the data-load and update
        /// callbacks.
        /// </summary>
        public static void ClearActions(bool _isClearNavigation = true)
        {
            if (_isClearNavigation)
            {
                MainMasterDetailPage.PushPageAction = null;
                MainMasterDetailPage.PresentAction = null;
                MainMasterDetailPage.PopPageAction = null;
                MainMasterDetailPage.GetStackCountAction = null;
            }
            NonEmployeeOpenedViewModel.LoadNonEmployeeDataAction = null;
            EmployeeOpenedViewModel.LoadEmployeeDataAction = null;
            EmployeeClosedView.EmployeeDataLoadAction = null;
            EmployeeClosedView.NonEmployeeDataLoadAction = null;
            EmployeeClosedView.WitnessDataLoadAction = null;
            LocationPageViewModel.DataLoadAction = null;
            WitnessOpenedViewModel.LoadWitnessAction = null;
            AddPhotoViewModel.RemovePhotoAction = null;
            LocationPageViewModel.UpdateData = null;
            PhotoDetailsPageViewModel.UpdateData = null;
            WitnessPageViewModel.UpdateData = null;
        }
    }
}
