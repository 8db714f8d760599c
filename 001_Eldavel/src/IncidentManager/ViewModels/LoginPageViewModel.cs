/*
 * Runs the sign-in screen: a tap checks the network and the typed credentials, then signs in
 * through AccountService and replaces the app's main page with MainMasterDetailPage. Sign-in is
 * two awaited calls in order, MobileLoginAsync then GetLoggedInUserAsync with the same UserLogin,
 * followed by an optional sync and creation of the pictures folder. Messages and the busy
 * indicator reach the view through bindable properties that notify only on a real change.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using static Eldavel.Mobile.Shared.AppSettings;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Views;
using Xamarin.Forms;
using TSpan = Eldavel.Mobile.Shared.Forms.Interfaces.TSpan;
using System.IO;

namespace IncidentManager.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private string _userName;
        private string _password;
        private string _msgText;
        private bool _isMsgVisible;
        private bool _isIndicatorVisible;
        private Color _msgColor;

        public Color MsgColor
        {
            get { return _msgColor; }
            set
            {
                if (_msgColor != value)
                {
                    _msgColor = value;
                    OnPropertyChanged(nameof(MsgColor));
                }
            }
        }

        public bool IsMsgVisible
        {
            get { return _isMsgVisible; }
            set
            {
                if (_isMsgVisible != value)
                {
                    _isMsgVisible = value;
                    OnPropertyChanged(nameof(IsMsgVisible));
                }
            }
        }

        public bool IsIndicatorVisible
        {
            get { return _isIndicatorVisible;
            }
            set
            {
                if (_isIndicatorVisible != value)
                {
                    _isIndicatorVisible = value;
                    OnPropertyChanged(nameof(IsIndicatorVisible));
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

        public ICommand SignInCommand { get; set; }

        public ICommand ForgotPasswordCommand { get; set; }
        /// <summary>
        /// UserName and Password hold the raw typed text; OnSignInClicked sends them untrimmed as
        /// Email and Password of a UserLogin.
        /// </summary>
        public string UserName
        {
            get { return _userName;}
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }

        public string Password
        {
            get { return _password;}
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public LoginPageViewModel()
        {
            SignInCommand = new Command(OnSignInClicked);
            ForgotPasswordCommand = new Command(OnForgotPasswordTapped);
        }

        /// <summary>
        /// Opens ForgotPasswordPage modally over the current main page, so its Back command pops
        /// back here.
        /// </summary>
        private async void OnForgotPasswordTapped(object obj)
        {
            try
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new ForgotPasswordPage());
            }
            catch (Exception ex)
            {
                Logger.LogException("LoginPageViewModel", "OnForgotPasswordTapped", ex.Message, ex, ex.StackTrace, true, false);
            }
        }

        /// <summary>
        /// Runs as async void from a Command, so all failures are caught here; finally hides the
        /// indicator on every exit, including the early returns before it was shown.
        /// </summary>
        private  async void OnSignInClicked(object obj)
        {
            try
            {
                // Offline is reported through a platform toast and returns before the message
                // label is touched.
                if (AppSettings.SyncSettings.DeviceNetwork.GetNetworkState().Equals(Eldavel.Mobile.Shared.Network.NetworkState.NoNetwork))
                {
                    DependencyService.Get<INotification>().Alert("Cannot sign in at this time",TSpan.TLong);
                    return;
                }

                MsgText = string.Empty;
                IsMsgVisible = false;

                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IKeyboardHelper>().HideKeyboard();
                }

                // IsNullOrEmpty lets whitespace-only values through to the server, unlike the
                // forgot-password email check, which uses IsNullOrWhiteSpace.
                if (String.IsNullOrEmpty(UserName) || String.IsNullOrEmpty(Password))
                {
                    MsgColor = Color.FromHex("#FF2635");
                    MsgText = "Please enter an Email and Password";
                    IsMsgVisible = true;
                    return;
                }

                IsIndicatorVisible = true;

                UserLogin login = new UserLogin()
                {
                    Email = UserName,
                    Password = Password
                };


                var loginResponse = await AccountService.MobileLoginAsync(login);
                // Login success alone is not enough; GetLoggedInUserAsync must also succeed. If it
                // fails, the user stays on the page with a message.
                if (loginResponse.Success)
                {
                    // The same UserLogin object is sent again for the session check.
                    var userResponse = await AccountService.GetLoggedInUserAsync(login);
                    //check if user has valid session..
                    if (userResponse.Success)
                    {
                        //Carry out a manual sync so the user always has a current list of sites.
                        if (AppSettings.SyncSettings.AutoSync)
                        {
                            // The sync is awaited, so the indicator stays up and navigation waits
                            // until it ends; a sync exception lands in the catch and the user
                            // stays on this page.
                            await SyncService.Instance.RunSynchronizeAsync(false);
                        }
                        // Creates the pictures folder if missing, so it exists before the main
                        // page is shown.
                        if (!Directory.Exists(AppSettings.PicturesPath))
                        {
                            Directory.CreateDirectory(AppSettings.PicturesPath);
                        }
                        // Replacing MainPage drops the login page, so back navigation cannot
                        // return to it.
                        Xamarin.Forms.Application.Current.MainPage = new MainMasterDetailPage();
                    }
                    else
                    {
                        MsgColor = Color.FromHex("#FF2635");
                        MsgText = "Cannot sign in at this time";
                        IsMsgVisible = true;
                    }
                }
                else
                {
                    // A failed MobileLoginAsync gets the credentials message, while a failed
                    // session check above gets the generic text.
                    MsgColor = Color.FromHex("#FF2635");
                    MsgText = "Invalid email address or password";
                    IsMsgVisible = true;
                }

            }
            catch (Exception exception)
            {
                // Exceptions are only logged here and no message is shown; the finally block then
                // hides the indicator.
                Logger.LogException("LoginPageViewModel", "OnSignInClickedAsync", exception.Message, exception, exception.StackTrace, false, true);
            }
            finally
            {
                IsIndicatorVisible = false;
            }



           
        }
    }
}
