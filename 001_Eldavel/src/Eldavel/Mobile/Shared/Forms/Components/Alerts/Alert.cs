/*
 * Each Show method overwrites the shared static properties with the settings for one alert, then
 * pushes a new AlertPopup through Rg.Plugins.Popup's PopupNavigation. The properties therefore
 * describe whichever alert was requested most recently. The three methods differ only in the
 * values they write. A plain alert gets a single button and can be dismissed. An edit alert and a
 * confirmation alert both store a tap callback and a second button text.
 */
using System;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms.Components.Alerts.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.Components.Alerts
{
    public static class Alert
    {
        public static string Title{ get; set; }
        public static string Message{ get; set; }
        public static bool IsConfirmAlert{ get; set; }
        public static bool IsEditAlert { get; set; }
        public static string ConfirmText { get; set; }
        public static string NoText { get; set; }
        public static bool IsDismiss{ get; set; }
        /// <summary>
        /// Only ShowEditAlertAsync and ShowConfirmationAlertAsync assign this, and each stores the
        /// caller's action as given.
        /// </summary>
        public static Action<object> OnTapAction{ get; set; }

        public static async Task ShowAlertAsync(string title,
            string message,
            string buttonText = "OK")
        {
            Title = title;
            Message = message;
            IsConfirmAlert = false;
            ConfirmText = buttonText;
            IsEditAlert = false;
            // A plain alert has no second button, so its text is cleared to empty.
            NoText = string.Empty;
            IsDismiss = true;
            await PopupNavigation.Instance.PushAsync(new AlertPopup());
        }

        /// <summary>
        /// button2 becomes ConfirmText and button1 becomes NoText, so by default the confirm button
        /// reads "EDIT" and the other reads "VIEW". Dismissal is always turned off.
        /// </summary>
        public static async Task ShowEditAlertAsync(string title,
          string message,
          Action<object> action,
          string button2 = "EDIT",
          string button1 = "VIEW")
        {
            Title = title;
            Message = message;
            IsConfirmAlert = true;
            ConfirmText = button2;
            IsEditAlert = true;
            OnTapAction = action;
            NoText = button1;
            IsDismiss = false;
            await PopupNavigation.Instance.PushAsync(new AlertPopup());
        }

        /// <summary>
        /// ButtonText1 maps to ConfirmText ("YES" by default) and ButtonText2 maps to NoText
        /// ("NO"). Only this method lets the caller choose IsDismiss, which defaults to false.
        /// </summary>
        public static async Task ShowConfirmationAlertAsync(string title,
            string message,
            Action<object> action,
            bool isDismiss = false,
            string ButtonText1 = "YES",
            string ButtonText2 = "NO")
        {
            Title = title;
            Message = message;
            IsConfirmAlert = true;
            ConfirmText = ButtonText1;
            IsEditAlert = false;
            OnTapAction = action;
            NoText = ButtonText2;
            IsDismiss = isDismiss;
            await PopupNavigation.Instance.PushAsync(new AlertPopup());
        }
    }
}
