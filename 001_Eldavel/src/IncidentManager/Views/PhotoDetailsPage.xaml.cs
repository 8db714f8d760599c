/*
 * Each time the page appears, it invokes a static action on PhotoDetailsPageViewModel, if one is
 * set, and then clears a static flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IncidentManager.ViewModels;
using Autofac;
using CommonServiceLocator;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoDetailsPage : ContentPage
    {
        /// <summary>
        /// Static, so one value is shared by all instances of the page.
        /// </summary>
        public static Boolean IsDisableNext { get; set; }
        public PhotoDetailsPage()
        {
            InitializeComponent();
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();


            PhotoDetailsPageViewModel.GetPhotoCountAction?.Invoke();



            // Reset after the action runs, so the flag is false again whenever the page reappears.
            IsDisableNext = false;
        }


    }
}
