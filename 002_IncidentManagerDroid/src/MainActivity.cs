using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;
using DLToolkit.Forms.Controls;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Api.IncidentManager;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Models;
using IncidentManager.Droid.DependancyClasses;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Platform.Android;

namespace IncidentManager.Droid
{
    /// <summary>
    /// The app's start: sets up Forms and the plug-ins, reads the settings asset (the API
    /// address and key, file and folder names), runs the platform start and loads the app.
    /// </summary>
    [Activity(Label = "Incident Manager", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        private const string SETTINGSFILE = "settings.json";

        /// <summary>
        /// The running activity, for the platform classes that need the window.
        /// </summary>
        internal static Activity Current { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Current = this;
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init();
            FlowListView.Init();

            JObject settings;
            using (var reader = new StreamReader(Assets.Open(SETTINGSFILE)))
            {
                settings = JObject.Parse(reader.ReadToEnd());
            }
            Initialization.Instance.Run(settings[nameof(ApplicationConfig)].ToObject<ApplicationConfig>(), new IMSync(), new IMSyncData(),
                new IMTaskServices(), settings[nameof(AppConfig)].ToObject<AppConfig>());

            LoadApplication(new App());
        }
    }
}
