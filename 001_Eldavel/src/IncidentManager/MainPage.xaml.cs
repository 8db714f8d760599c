/*
 * Test page whose button writes a fixed set of application settings through TMUtil and then reads
 * them back.
 */
using System;
using Xamarin.Forms;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Api.IncidentManager;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Data.TM;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace IncidentManager
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            // Wires the button once; the handler lives as long as the page.
            btn_hi.Clicked += Btn_hi_Clicked;
        }

        private void Btn_hi_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Fixed values sent as the application settings for the test.
                TMUtil.UpdateApplicationSettings(new Eldavel.Mobile.Shared.Models.SharedLmvTM.ApplicationSettings
                {
                    Site = 1,
                    Area = 2,
                    Building = 3,
                    CompleteTask = 4,
                    CurrentOrg = 5,
                    ExpandCollapse = 1,
                    GroupBy = 90
                });
                // Reads the settings back after the update, and any exception from either call is
                // caught and ignored.
                var test3 = TMUtil.ApplicationSetting;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
