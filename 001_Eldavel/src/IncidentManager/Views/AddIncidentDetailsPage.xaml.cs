/*
 * Builds the incident details page by creating two accordion controls, one for staff and one for
 * members of the public. Each accordion pairs a closed view with an opened view, sits in column 1,
 * row 0 of its grid, and then fires a static load action if one is set. The static IsDisableNext
 * flag is cleared each time the page appears.
 */
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using IncidentManager.CustomClasses;
using IncidentManager.Models;
using IncidentManager.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddIncidentDetailsPage : ContentPage
    {
        /// <summary>
        /// Static, so other code can reach the accordions; each new page replaces them, disposing
        /// the ones it replaces.
        /// </summary>
        public static CaseListControl EmployeeAccordin { get; set; }
        public static CaseListControl NonEmployeeAccordin { get; set; }
        public static bool IsDisableNext { get; set; }
        public AddIncidentDetailsPage()
        {
            InitializeComponent();
            InitializeAccordinViews();
            // Using Date drops the time, so the picker stops at today and no later day can be
            // picked.
            pkr_date.MaximumDate = DateTime.Now.Date;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag is static and outlives any page instance, so it is cleared on every
            // appearance.
            IsDisableNext = false;
        }
        private void InitializeAccordinViews()
        {
            try
            {
                EmployeeAccordin?.Dispose();
                EmployeeAccordin = new CaseListControl(null);
                // PersonType is set before each accordion's views are built, so afterwards it is
                // left as MemberOfPublic.
                DataModel.PersonType = PersonType.Staff;
                EmployeeAccordin.Add(new EmployeeClosedView(), new EmployeeOpenedView());
                EmployeeAccordin.CloseAllEntries();
                gl_employee.Children.Add(EmployeeAccordin, 1, 0);
                EmployeeOpenedViewModel.LoadEmployeeDataAction?.Invoke();

                NonEmployeeAccordin?.Dispose();
                NonEmployeeAccordin = new CaseListControl(null);
                DataModel.PersonType = PersonType.MemberOfPublic;
                NonEmployeeAccordin.Add(new EmployeeClosedView(), new NonEmployeeOpenedView());
                NonEmployeeAccordin.CloseAllEntries();
                gl_nonemployee.Children.Add(NonEmployeeAccordin, 1, 0);
                NonEmployeeOpenedViewModel.LoadNonEmployeeDataAction?.Invoke();
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the page still opens with whichever
                // accordions were added first.
                Eldavel.Mobile.Shared.Logging.Logger.LogException("AddAccidentDetailsPage", "InitializeAccordinViews", ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
