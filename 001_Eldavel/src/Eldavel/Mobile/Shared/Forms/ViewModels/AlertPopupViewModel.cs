/*
 * Backs a popup that shows the alert held in the static Alert object. The constructor copies
 * Alert's texts into bindable properties, while the visibility flags read Alert live. Each button
 * command closes the popup first and then, depending on the alert kind, reports the choice through
 * Alert.OnTapAction.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Rg.Plugins.Popup.Services;
using Eldavel.Mobile.Shared.Models.Main;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    public class AlertPopupViewModel: BaseViewModel
    {
        private string _alertText;

        private string _headingText;

        private string _confirmText;

        private string _noText;

        public string HeadingText
        {
            get => _headingText;
            set
            {
                // Raises PropertyChanged only when the text actually changes. The other text
                // properties follow the same pattern.
                if (_headingText != value)
                {
                    _headingText = value;
                    OnPropertyChanged(nameof(HeadingText));
                }
            }
        }

        public string NoText
        {
            get => _noText;
            set
            {
                if (_noText != value)
                {
                    _noText = value;
                    OnPropertyChanged(nameof(NoText));
                }
            }
        }

        public string AlertText
        {
            get => _alertText;
            set
            {
                if (_alertText != value)
                {
                    _alertText = value;
                    OnPropertyChanged(nameof(AlertText));
                }
            }
        }

        public string ConfirmText
        {
            get => _confirmText;
            set
            {
                if (_confirmText != value)
                {
                    _confirmText = value;
                    OnPropertyChanged(nameof(ConfirmText));
                }
            }
        }

        /// <summary>
        /// Read straight from Alert with no change notification, so the view sees only the value
        /// current at binding time.
        /// </summary>
        public bool IsNoVisible
        {
            get
            {
                return Alert.IsConfirmAlert;
            }
        }

        public bool IsCancelVisible
        {
            get
            {
                return Alert.IsEditAlert;
            }
        }

        public bool IsDismiss
        {
            get
            {
                return Alert.IsDismiss;
            }
        }

        public ICommand YesCommand { get; set; }

        public ICommand NoCommand { get; set; }

        public ICommand CancelCommand { get; set; }


        public AlertPopupViewModel()
        {
            // Alert must already hold the alert to show when the view model is created.
            AlertText = Alert.Message;
            HeadingText = Alert.Title;
            ConfirmText = Alert.ConfirmText;
            NoText = Alert.NoText;
            YesCommand = new Command(OnYesTapped);
            NoCommand = new Command(OnNoClicked);
            CancelCommand = new Command(OnCancelClicked);
        }

        private async void OnCancelClicked(object obj)
        {
            // Cancel only closes the popup and never calls OnTapAction.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void OnNoClicked(object obj)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // The callback runs only after the pop has completed, and it receives false.
            Alert.OnTapAction?.Invoke(false);
        }

        private async void OnYesTapped(object obj)
        {
            await PopupNavigation.Instance.PopAsync(true);

            // For a non-confirm alert, Yes only dismisses the popup.
            if (Alert.IsConfirmAlert)
            {
                Alert.OnTapAction?.Invoke(true);
            }
        }
    }
}
