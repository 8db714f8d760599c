/*
 * Popup page whose content is declared entirely in its compiled XAML.
 */
using IncidentManager.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddNonEmployeePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        // Constructor
		public AddNonEmployeePopup()
        {
			// Loads the paired XAML controls; without this call the popup stays empty.
			InitializeComponent();
		}
	}
}
