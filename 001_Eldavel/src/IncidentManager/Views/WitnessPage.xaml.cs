/*
 * Builds the witness page: creates an accordion control, puts it in the page grid and triggers the
 * witness data load, logging any failure instead of throwing.
 */
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using IncidentManager.Models;
using IncidentManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Eldavel.Mobile.Shared.Logging;
using System;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessPage : ContentPage
    {
        /// <summary>
        /// Static, so one instance is shared by every page instance; each construction replaces it.
        /// </summary>
        public static CaseListControl WitnessAccordin { get; set; }

        public WitnessPage()
        {
            InitializeComponent();
            InitializeAccordinView();
        }

        private void InitializeAccordinView()
        {
            try
            {
                // Disposes the control left by an earlier page, if any.
                WitnessAccordin?.Dispose();
                WitnessAccordin = new CaseListControl(null);
                DataModel.PersonType = PersonType.Witness;
                WitnessAccordin.Add(new EmployeeClosedView(), new WitnessOpenedView());
                WitnessAccordin.CloseAllEntries();

                // Column 1, row 0 of the grid.
                gl_witness.Children.Add(WitnessAccordin, 1, 0);

                // Skipped when no load action has been assigned.
                WitnessOpenedViewModel.LoadWitnessAction?.Invoke();
            }
            catch (Exception e)
            {
                Logger.LogException("WitnessPage", "InitializeAccordinView", e.Message, e, e.StackTrace, true, false);
            }
        }
    }
}
