/*
 * Runs the password-reset screen: a submit checks the network, validates the typed email locally,
 * then calls RegistrationService.ForgottenPasswordAsync and reports the outcome through bindable
 * properties. The view state is a few flags plus a message made of colour, text and visibility,
 * and each raises a change notification when its value changes. Success swaps the form panel for
 * the success panel, while failure maps the response's error code to a message. Back closes this
 * modal page, and the sign-in link replaces the app's main page with a fresh login page.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Api;
using static Eldavel.Mobile.Shared.AppSettings;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using IncidentManager.Views;
using Xamarin.Forms;
using TSpan = Eldavel.Mobile.Shared.Forms.Interfaces.TSpan;

namespace IncidentManager.ViewModels
{
    public class ForgotPasswordPageViewModel : BaseViewModel
    {
        private string _email;
        private string _msgText;
        private bool _isMsgVisible;
        private bool _isIndicatorVisible;
        /// <summary>
        /// _isSuccessVisible and _isForgotPasswordVisible are kept opposite: the constructor shows
        /// the form, and a successful submit swaps both so only the success panel shows.
        /// </summary>
        private bool _isSuccessVisible;
        private bool _isForgotPasswordVisible;
        private Color _msgColor;

        public ICommand SetSignInPageCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand SubmitCommand { get; set; }

        /// <summary>
        /// Every property setter here compares first and raises OnPropertyChanged only on a real
        /// change, so assigning the same colour or text again sends no update.
        /// </summary>
        public Color MsgColor
        {
            get { return _msgColor;
            }
            set
            {
                if (_msgColor != value)
                {
                    _msgColor = value;
                    OnPropertyChanged(nameof(MsgColor));
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }
        public string MsgText
        {
            get { return _msgText; }
            set
            {
                if (_msgText != value)
                {
                    _msgText = value;
                    OnPropertyChanged(nameof(MsgText));
                }
            }
        }

        public bool IsMsgVisible
        {
            get { return _isMsgVisible;
            }
            set
            {
                if (_isMsgVisible != value)
                {
                    _isMsgVisible = value;
                    OnPropertyChanged(nameof(IsMsgVisible));
                }
            }
        }

        public bool IsForgotPasswordVisible
        {
            get
            {
                return _isForgotPasswordVisible;
            }
            set
            {
                if (_isForgotPasswordVisible != value)
                {
                    _isForgotPasswordVisible = value;
                    OnPropertyChanged(nameof(IsForgotPasswordVisible));
                }
            }
        }

        public bool IsSuccessVisible
        {
            get { return _isSuccessVisible; }
            set
            {
                if (_isSuccessVisible != value)
                {
                    _isSuccessVisible = value;
                    OnPropertyChanged(nameof(IsSuccessVisible));
                }
            }
        }

        public bool IsIndicatorVisible
        {
            get { return _isIndicatorVisible; }
            set
            {
                if (_isIndicatorVisible != value)
                {
                    _isIndicatorVisible = value;
                    OnPropertyChanged(nameof(IsIndicatorVisible));
                }
            }
        }

        /// <summary>
        /// Starts with the form panel shown and the success panel and busy indicator hidden; the
        /// message stays unset until the first submit.
        /// </summary>
        public ForgotPasswordPageViewModel()
        {
            BackCommand = new Command(OnBackClicked);
            SubmitCommand = new Command(OnSubmitClicked);
            SetSignInPageCommand = new Command(OnSetSignInPageTapped);
            IsIndicatorVisible = false;
            IsSuccessVisible = false;
            IsForgotPasswordVisible = true;
        }

        private void OnSetSignInPageTapped(object obj)
        {
            try
            {
                // Replaces the whole main page with a new LoginPage rather than popping, so any
                // navigation stack under this page is dropped.
                Xamarin.Forms.Application.Current.MainPage = new LoginPage();

            }
            catch (Exception ex)
            {
                Logger.LogException("ForgotPasswordPageViewModel", "OnSignInTapped", ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Runs as async void from a Command, so everything sits inside try because an exception
        /// escaping here could not be caught by the caller. Checks run in a fixed order, and each
        /// early return leaves the busy indicator hidden because it is only shown after validation.
        /// </summary>
        private async void OnSubmitClicked(object obj)
        {
            try
            {
                // Offline is reported through a platform toast, not the message label, and returns
                // before the old message is cleared.
                if (SyncSettings.DeviceNetwork.GetNetworkState() == Eldavel.Mobile.Shared.Network.NetworkState.NoNetwork)
                {
                    DependencyService.Get<INotification>().Alert("Cannot send password reminder at this time, please check internet connection", TSpan.TLong);
                    return;
                }

                // Clears any earlier message so a new attempt starts without stale error text.
                MsgText = string.Empty;
                IsMsgVisible = false;

                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IKeyboardHelper>().HideKeyboard();
                }

                // This must run before the pattern match, because Regex.Match throws on a null
                // input and Email is null until the user types.
                if (string.IsNullOrWhiteSpace(Email))
                {
                    MsgColor = Color.FromHex("#FF2635");
                    MsgText = "Please enter your email address";
                    IsMsgVisible = true;
                    return;
                }

                if(!Regex.Match(Email, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success)
                {
                    MsgColor = Color.FromHex("#FF2635");
                    MsgText = "The email entered is not a valid email address";
                    IsMsgVisible = true;
                    return;
                }

                IsIndicatorVisible = true;

                // The indicator stays visible for the whole awaited call; afterwards only Success
                // and ErrorCode of the response are read.
                var response = await RegistrationService.ForgottenPasswordAsync(Email);

                if(response.Success)
                {
                    IsIndicatorVisible = false;
                    IsSuccessVisible = true;
                    IsForgotPasswordVisible = false;
                }
                else
                {
                    // Colour and visibility are set before the text is chosen, so every failing
                    // code, known or not, ends with a visible message.
                    MsgColor = Color.FromHex("#FF2635");
                    IsMsgVisible = true;

                    // Any error code not listed below gets the same message as the failed send.
                    if (response.ErrorCode == -1
                        || response.ErrorCode == 851
                        || response.ErrorCode == 852
                        || response.ErrorCode == 853)
                    {

                        MsgText = "Could not send password reminder, please try again";
                    }
                    else if (response.ErrorCode == 854)
                    {
                        // Codes 854 to 857 each get their own text, while -1 and 851 to 853 share
                        // the generic retry text above.
                        MsgText = "Sorry but that Email address is not recognised";
                    }
                    else if (response.ErrorCode == 855)
                    {
                        MsgText = "Password cannot be reset as the account is locked";
                    }
                    else if (response.ErrorCode == 856)
                    {
                        MsgText = "Password cannot be reset as the account is retired";
                    }
                    else if (response.ErrorCode == 857)
                    {
                        MsgText = "Password cannot be reset as the account has not been activated";
                    }
                    else
                    {
                        MsgText = "Could not send password reminder, please try again";
                    }

                }
                // Reached after success or after any error code. On an exception the catch below
                // hides it.
                IsIndicatorVisible = false;
            }
            catch (Exception ex)
            {
                // A thrown call ends like a failed send: it is logged, the indicator is hidden and
                // the generic retry message is shown.
                Logger.LogException("ForgotPasswordPageViewModel", "OnSubmitClicked", ex.Message, ex, ex.StackTrace, true, false);
                IsIndicatorVisible = false;
                MsgColor = Color.FromHex("#FF2635");
                MsgText = "Could not send password reminder, please try again";
                IsMsgVisible = true;
            }
        }

        private async void OnBackClicked(object obj)
        {
            try
            {
                // Pops the modal page on top of the current main page; LoginPageViewModel opens
                // this page with PushModalAsync, so this returns to sign-in.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Logger.LogException("ForgotPasswordPageViewModel", "OnBackClicked", ex.Message, ex, ex.StackTrace, true, false);
            }
        }
    }
}
