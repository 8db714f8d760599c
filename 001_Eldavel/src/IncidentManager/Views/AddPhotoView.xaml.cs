/*
 * Xamarin.Forms page whose constructor loads its XAML layout, then gives gl_indicator a
 * translucent black background.
 */
using DLToolkit.Forms.Controls;
using IncidentManager.Models;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPhotoView : ContentPage {
		public AddPhotoView()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates gl_indicator; alpha 0.2 makes the
			// black 20% opaque.
			gl_indicator.BackgroundColor = new Color(0, 0, 0, 0.2);
		}
	}
}
