/*
 * Runs the app in-process for tests. The constructor resets the API server fixture and gives the
 * app a fresh temporary folder through environment variables. It then points the settings file's
 * API and file viewer URLs at the server, launches the main activity and optionally signs in.
 * Every interaction goes through MainThread: Get runs a read and returns its value, while Do and
 * Execute run work and then call Settle, which waits for idle and repeats while attached pages
 * still update. Top and Vm read what the user sees, and Answer and SignIn build on them. A static
 * handler collects printed screen lines into the current instance's Printed list, so lines go to
 * the most recently constructed, not yet disposed instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Android.OS;
using Android.Runtime;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Tests;
using IncidentManager.Droid;
using IncidentManager.Droid.DependancyClasses;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using TextDevice;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// The app on the device stand-in, started from its launcher activity against the API server
    /// stand-in, in a device folder of its own. Work runs on the app's main thread and each step
    /// waits until the app is idle, with the pages that came on screen sent Appearing.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public const string Email = ApiServerFixture.Email;
        public const string Password = ApiServerFixture.Password;
        /// <summary>
        /// The instance the static LinePrinted handler appends to; set by the constructor and
        /// cleared by Dispose, so lines printed while no instance is live are dropped.
        /// </summary>
        private static Phone _current;
        /// <summary>
        /// The settings file next to the test assembly, rewritten by every constructor; the same
        /// string object also serves as the lock that guards Printed.
        /// </summary>
        private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json");

        public readonly ApiServerFixture Server;
        /// <summary>
        /// A new GUID for each instance keeps device files of separate runs apart; the whole folder
        /// is deleted recursively in Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "im-app-tests", Guid.NewGuid().ToString("N"));
        public readonly List<string> Printed = new List<string>();

        static Phone()
        {
            DeviceScreen.LinePrinted += line =>
            {
                // Appends are taken under a lock because List<string> is not safe for concurrent
                // writes.
                lock (SettingsPath)
                {
                    _current?.Printed.Add(line);
                }
            };
        }

        public Phone(ApiServerFixture server, bool signIn = false)
        {
            Server = server;
            // Reset first, so server state left by an earlier test sharing the collection fixture
            // does not carry over.
            server.Reset();
            _current = this;
            var home = Path.Combine(Folder, "data");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            // Set before Start so the launched app sees this instance's folder and a Wi-Fi
            // network; SignOutTests later switch IM_DEVICE_NETWORK to "cellular" or "none".
            System.Environment.SetEnvironmentVariable("IM_DEVICE_DIR", Folder);
            System.Environment.SetEnvironmentVariable("HOME", home);
            System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "wifi");

            // Rewrites the shared settings file in place; the change stays on disk for the next
            // test, whose constructor overwrites it with its own server URL.
            var settings = JObject.Parse(File.ReadAllText(SettingsPath));
            settings["ApplicationConfig"]["ApiUrl"] = server.Url;
            settings["ApplicationConfig"]["FileViewerUrl"] = server.Url;
            File.WriteAllText(SettingsPath, settings.ToString());

            Start();
            if (signIn)
            {
                SignIn(Email, Password);
            }
        }

        public void Start()
        {
            // Only the construction runs on the main thread; PerformCreate is called from the test
            // thread, and Settle then waits for the work it queued.
            MainActivity activity = null;
            MainThread.Run(() => activity = new MainActivity());
            activity.PerformCreate(new Bundle());
            Settle();
        }

        public void Settle()
        {
            // Fails the test if the main thread is still busy after 60 seconds.
            Assert.True(MainThread.WaitIdle(TimeSpan.FromSeconds(60)), "the app did not settle");
            // Repeats while UpdateAttachedPages reports true, waiting for idle after each pass, at
            // most five times so a page that keeps changing cannot loop forever; these later waits
            // are not checked.
            for (int i = 0; i < 5 && Get(TextDevice.Screen.UpdateAttachedPages); i++)
            {
                MainThread.WaitIdle(TimeSpan.FromSeconds(60));
            }
        }

        public void Do(Action action)
        {
            MainThread.Run(action);
            Settle();
        }

        public T Get<T>(Func<T> read)
        {
            // Relies on MainThread.Run finishing the read before it returns; unlike Do, Get does
            // not Settle afterwards.
            var value = default(T);
            MainThread.Run(() => value = read());
            return value;
        }

        public void Execute(ICommand command, object parameter = null)
        {
            Do(() => command.Execute(parameter));
        }

        /// <summary>
        /// What the user sees: the top popup, else the top modal page, else the page shown.
        /// </summary>
        public Page Top => Get(() =>
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var main = Application.Current.MainPage;
            // The cast gives the ?? chain the common type Page; the order is top popup, then top
            // modal page, then the main page.
            Page page = (Page)popup ?? main.Navigation.ModalStack.LastOrDefault() ?? main;
            // Descends through containers until a plain page remains, e.g. a NavigationPage whose
            // current page is a FlyoutPage with IsPresented false resolves to that flyout's
            // Detail, or deeper if the Detail is itself a container.
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else if (page is NavigationPage navigation)
                {
                    page = navigation.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        });

        public T Vm<T>()
        {
            // The cast throws when the top page's binding context is not T, so a test fails at the
            // point the wrong screen is showing.
            return Get(() => (T)Top.BindingContext);
        }

        /// <summary>
        /// Answers the alert on top: YES/OK/EDIT, or NO/VIEW.
        /// </summary>
        public string Answer(bool yes)
        {
            // The alert text is read after the command runs, from the same view model instance
            // that was on top before.
            var alert = Vm<AlertPopupViewModel>();
            Execute(yes ? alert.YesCommand : alert.NoCommand);
            return alert.AlertText;
        }

        public void SignIn(string email, string password)
        {
            // Needs the login page on top, as after a fresh Start without signing in.
            var login = Vm<ViewModels.LoginPageViewModel>();
            login.UserName = email;
            login.Password = password;
            Execute(login.SignInCommand);
        }

        public void Dispose()
        {
            // Pops any popups the test left open before the app is cleared down.
            Do(() => PopupNavigation.Instance.PopAllAsync());
            if (Initialization.IsInitialized)
            {
                // Waits synchronously for the clear-down so the folder can be deleted after it.
                Initialization.Instance.ClearDownAsync().GetAwaiter().GetResult();
            }
            // Cleared before the folder goes so later printed lines do not land in a disposed
            // instance.
            _current = null;
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Test classes marked with this collection name share one ApiServerFixture, and xUnit runs
    /// tests in a collection one at a time, which the static _current and the shared settings file
    /// rely on.
    /// </summary>
    [CollectionDefinition(Name)]
    public class PhoneCollection : ICollectionFixture<ApiServerFixture>
    {
        public const string Name = "phone";
    }
}
