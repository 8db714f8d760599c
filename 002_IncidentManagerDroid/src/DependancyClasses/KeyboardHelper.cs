/*
 * Hides the Android soft keyboard for the running activity's window through the input method
 * service.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Eldavel.Mobile.Shared.Forms.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.KeyboardHelper))]
namespace IncidentManager.Droid.DependancyClasses
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = MainActivity.Current;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // Without a focused view there is no window token to hide from, so nothing happens.
            if (activity.CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
