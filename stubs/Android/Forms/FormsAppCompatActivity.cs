// Stand-in for Xamarin.Forms' Android activity (the Android platform cannot run here):
// LoadApplication makes the app current and starts it; nothing is drawn, and the screen
// program reads the app back through LoadedApplication. A new main page starts without the
// modal pages of the one before, as the platform's new page stack does.

using System;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public FormsApplication LoadedApplication { get; private set; }

        protected void LoadApplication(FormsApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init before LoadApplication.");
            }

            if (FormsApplication.Current != application)
            {
                FormsApplication.Current = application;
            }

            LoadedApplication = application;
            application.PropertyChanging += (sender, e) =>
            {
                while (e.PropertyName == nameof(FormsApplication.MainPage) && application.MainPage?.Navigation.ModalStack.Count > 0)
                {
                    application.MainPage.Navigation.PopModalAsync(false);
                }
            };
            application.SendStart();
        }
    }
}
