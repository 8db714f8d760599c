/*
 * A Xamarin.Forms view built from compiled XAML that exposes three static callbacks taking a
 * Person, shared by every instance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeClosedView : ContentView
    {
        /// <summary>
        /// Static, so one assignment is shared by all instances, and assigning again replaces the
        /// earlier callback.
        /// </summary>
        public static Action<Eldavel.Mobile.Shared.Models.IncidentManager.Person> EmployeeDataLoadAction { get; set; }

        public static Action<Eldavel.Mobile.Shared.Models.IncidentManager.Person> NonEmployeeDataLoadAction { get; set; }

        public static Action<Eldavel.Mobile.Shared.Models.IncidentManager.Person> WitnessDataLoadAction { get; set; }

        public EmployeeClosedView()
        {
            // Loads the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
