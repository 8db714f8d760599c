// Stand-in for Xamarin.Forms' Android platform services (the Android platform cannot run
// here): tells Xamarin.Forms it runs on Android and routes main-thread work, timers and
// animation ticks to the main-thread loop. There is no native layout, so sizes are estimates.

using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_httpClient = new HttpClient();

        public bool IsInvokeRequired
        {
            get { return !MainThread.IsMainThread; }
        }

        public OSAppTheme RequestedTheme
        {
            // Always Light, whereas on Android the theme follows the system's night mode setting.
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            MainThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }

                return text.ToString();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 19;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 17;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default, whereas the Android platform returns the matching
            // Android system colour for the names it knows.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_httpClient.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                return null;
            }

            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AndroidIsolatedStorageFile();
        }

        public void OpenUriAction(Uri uri)
        {
            // Only prints a line, whereas on Android the URI is handed to the system to open, for
            // example in a browser.
            DeviceScreen.Print("[open uri] " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            MainThread.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            DeviceScreen.Print("[quit application]");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view measures 100 by 40 whatever the constraints, whereas on Android the
            // view's native renderer is measured.
            return new SizeRequest(new Size(100, 40));
        }
    }
}
