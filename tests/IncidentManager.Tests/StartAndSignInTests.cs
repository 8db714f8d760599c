/*
 * Tests that drive a simulated phone against the shared API server fixture, covering the app's
 * first and repeated start, each sign-in refusal and success, and every answer of the
 * forgot-password page. Each test builds its own Phone in a using block and reads results from the
 * page on top, the view-model messages, the printed toasts, the static AppSettings and files the
 * server writes.
 */
using System.IO;
using System.Linq;
using Eldavel.Mobile.Shared;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because they change
    /// process-wide environment variables, static settings and the server's data.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class StartAndSignInTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public StartAndSignInTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void StartCopiesTheDatabaseOnceLoadsTheSettingsAndShowsSignIn()
        {
            using (var phone = new Phone(_server))
            {
                Assert.IsType<LoginPage>(phone.Top);
                Assert.True(File.Exists(AppSettings.DbPath));
                Assert.StartsWith(phone.Folder, AppSettings.DbPath);
                Assert.Equal(_server.Url, AppSettings.AppSpecificConfig.ApiUrl);
                Assert.True(AppSettings.SyncSettings.AutoSync);

                // Appending nothing leaves the database unchanged but fixes its write time, so a
                // second copy on restart would show up as a newer timestamp.
                File.AppendAllText(AppSettings.DbPath, string.Empty);
                var written = File.GetLastWriteTimeUtc(AppSettings.DbPath);
                phone.Start();
                // An unchanged timestamp after Start shows the database is copied only when it is
                // not already there.
                Assert.Equal(written, File.GetLastWriteTimeUtc(AppSettings.DbPath));
            }
        }

        [Fact]
        public void SignInChecksFieldsPasswordAndNetworkThenOpensTheMainPage()
        {
            using (var phone = new Phone(_server))
            {
                // Empty fields are rejected before any password check.
                phone.SignIn("", "");
                Assert.Equal("Please enter an Email and Password", phone.Vm<LoginPageViewModel>().MsgText);

                phone.SignIn(Phone.Email, "wrong");
                Assert.Equal("Invalid email address or password", phone.Vm<LoginPageViewModel>().MsgText);

                // The device network comes from this process-wide variable, and it stays set after
                // the test. With "none", a correct password still leaves the login page on top and
                // only prints a toast.
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "none");
                phone.SignIn(Phone.Email, Phone.Password);
                Assert.Contains("[toast] Cannot sign in at this time", phone.Printed);
                Assert.IsType<LoginPage>(phone.Top);

                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "wifi");
                phone.SignIn(Phone.Email, Phone.Password);
                Assert.IsType<ReportsPage>(phone.Top);
                // The menu view-model is the BindingContext of the app's main page, which after
                // sign-in is the master-detail page, not the reports page on top.
                var menu = phone.Get(() => (MainMasterDetailPageViewModel)Application.Current.MainPage.BindingContext);
                Assert.Equal(("Anna Active", Phone.Email, "Version 1.0.0"), (menu.Name, menu.Email, menu.Version));

                // A restart after signing in goes straight to the reports page, so the session
                // outlives Start.
                phone.Start();
                Assert.IsType<ReportsPage>(phone.Top);
            }
        }

        [Fact]
        public void ForgotPasswordAnswersEachAccountState()
        {
            using (var phone = new Phone(_server))
            {
                phone.Execute(phone.Vm<LoginPageViewModel>().ForgotPasswordCommand);
                var forgot = phone.Vm<ForgotPasswordPageViewModel>();

                // Sets the address, runs the submit command and returns the message, so each case
                // below is one call on the same page.
                string Submit(string email)
                {
                    forgot.Email = email;
                    phone.Execute(forgot.SubmitCommand);
                    return forgot.MsgText;
                }

                // A whitespace-only address counts as empty, and "anna@" fails the format check
                // before the server is asked.
                Assert.Equal("Please enter your email address", Submit(" "));
                Assert.Equal("The email entered is not a valid email address", Submit("anna@"));
                Assert.Equal("Sorry but that Email address is not recognised", Submit("nobody@example.com"));
                Assert.Equal("Password cannot be reset as the account is locked", Submit("lars.locked@example.com"));
                Assert.Equal("Password cannot be reset as the account is retired", Submit("rita.retired@example.com"));
                Assert.Equal("Password cannot be reset as the account has not been activated", Submit("nina.new@example.com"));
                // An address on another domain gets the same reply as an unknown account.
                Assert.Equal("Sorry but that Email address is not recognised", Submit("someone@example.info"));
                // An answer with a code the page does not know (here the server refuses the key).
                _server.EditData(data => data["ApiKey"] = "another-key");
                // Whatever the server answers here, the page shows its general failure text and
                // hides the busy indicator.
                Assert.Equal("Could not send password reminder, please try again", Submit(Phone.Email));
                Assert.False(forgot.IsIndicatorVisible);
                // The key is restored so the successful request below and later tests in the
                // collection see a working server.
                _server.EditData(data => data["ApiKey"] = Eldavel.Mobile.Tests.ApiServerFixture.Key);
                Submit(Phone.Email);
                Assert.True(forgot.IsSuccessVisible);
                Assert.False(forgot.IsForgotPasswordVisible);
                // The server writes each reset request to this log, so finding the address proves
                // the request arrived.
                Assert.Contains(Phone.Email, File.ReadAllText(_server.PasswordResetLog));

                // Both ways off the page lead back to the login page.
                phone.Execute(forgot.SetSignInPageCommand);
                Assert.IsType<LoginPage>(phone.Top);
                phone.Execute(phone.Vm<LoginPageViewModel>().ForgotPasswordCommand);
                phone.Execute(phone.Vm<ForgotPasswordPageViewModel>().BackCommand);
                Assert.IsType<LoginPage>(phone.Top);
            }
        }
    }
}
