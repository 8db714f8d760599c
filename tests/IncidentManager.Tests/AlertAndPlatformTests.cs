/*
 * Checks the Incident Manager app's alert popups, signature capture and Android platform classes
 * through the Phone helper, which runs against the shared API server fixture. The alert test
 * collects every answer handed to its callback, so the final list shows which buttons call it and
 * which do not. The signature test saves a picture only after a stroke and then shows the stored
 * file in the popup. The platform test signs in, takes a photo through an open incident's photo
 * grid, reads the picture and its thumbnail back as streams, and turns a bitmap by an EXIF
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Components.Signature.Views;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.DependancyInterfaces;
using IncidentManager.Droid.DependancyClasses;
using IncidentManager.Helpers;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    [Collection(PhoneCollection.Name)]
    public class AlertAndPlatformTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public AlertAndPlatformTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Reads how many popups are still open; 0 means every alert has closed.
        /// </summary>
        private static int Popups(Phone phone) => phone.Get(() => PopupNavigation.Instance.PopupStack.Count);

        [Fact]
        public void AlertsHandTheAnswerToTheCallbackAndOkOrCancelDoNotCallIt()
        {
            using (var phone = new Phone(_server))
            {
                var answers = new List<object>();
                Action<object> record = answer => answers.Add(answer);

                // A confirmation alert shows YES and NO with no cancel, and it ignores taps on the
                // background.
                phone.Do(() => Alert.ShowConfirmationAlertAsync("Delete Report", "Delete this report?", record));
                var confirm = phone.Vm<AlertPopupViewModel>();
                Assert.Equal(("Delete Report", "Delete this report?", "YES", "NO"), (confirm.HeadingText, confirm.AlertText, confirm.ConfirmText, confirm.NoText));
                Assert.Equal((true, false), (confirm.IsNoVisible, confirm.IsCancelVisible));
                Assert.False(phone.Get(() => ((PopupPage)phone.Top).CloseWhenBackgroundIsClicked));
                phone.Answer(true);

                phone.Do(() => Alert.ShowEditAlertAsync("Incident", "Edit or view the report?", record));
                var edit = phone.Vm<AlertPopupViewModel>();
                Assert.Equal(("EDIT", "VIEW", true, true), (edit.ConfirmText, edit.NoText, edit.IsNoVisible, edit.IsCancelVisible));
                // Cancel closes the edit alert without calling the callback, so the alert is
                // opened again to answer VIEW, which is recorded as false.
                phone.Execute(edit.CancelCommand);
                Assert.Equal(0, Popups(phone));
                phone.Do(() => Alert.ShowEditAlertAsync("Incident", "Edit or view the report?", record));
                phone.Answer(false);

                // This alert has no callback, so answering OK adds nothing to the list. It is the
                // only one of the three that closes on a background tap.
                phone.Do(() => Alert.ShowAlertAsync("Saved", "The report was saved"));
                var ok = phone.Vm<AlertPopupViewModel>();
                Assert.Equal(("OK", false, false), (ok.ConfirmText, ok.IsNoVisible, ok.IsCancelVisible));
                Assert.True(phone.Get(() => ((PopupPage)phone.Top).CloseWhenBackgroundIsClicked));
                phone.Answer(true);

                // Only YES (true) and VIEW (false) reached the callback, in that order.
                Assert.Equal(new object[] { true, false }, answers);
                Assert.Equal(0, Popups(phone));
            }
        }

        [Fact]
        public void SignaturePageSavesAJpegOnlyAfterAStrokeAndThePopupShowsIt()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                string saved = null;
                phone.Do(() =>
                {
                    // SaveAction receives the saved file name, and the test keeps it to find the
                    // file.
                    SignaturePage.SaveAction = name => saved = name;
                    MainMasterDetailPage.PushPageAction(new SignaturePage());
                });
                var page = Assert.IsType<SignaturePage>(phone.Top);
                // The buttons and the pad are found by the names given in the page's XAML.
                var (done, clear, pad) = phone.Get(() => (page.FindByName<Button>("btn_save"), page.FindByName<Button>("btn_clr"), page.FindByName<SignaturePadView>("sig_view")));
                void Tap(Button button) => phone.Do(() => ((IButtonController)button).SendClicked());
                void Sign() => phone.Do(() => pad.SignaturePadCanvas.AddStroke(new[] { new Point(10, 40), new Point(80, 10), new Point(160, 60) }));

                // Done starts disabled, and tapping it saves nothing.
                Assert.False(done.IsEnabled);
                Tap(done);
                Assert.Null(saved);
                // A stroke enables done, and clear empties the pad and disables done again.
                Sign();
                Assert.True(done.IsEnabled);
                Tap(clear);
                Assert.False(done.IsEnabled);
                Assert.True(pad.IsBlank);

                Sign();
                Tap(done);
                // The name is fourteen digits followed by _Sign.jpg.
                Assert.Matches(@"^\d{14}_Sign\.jpg$", saved);
                var path = Path.Combine(AppSettings.PicturesPath, saved);
                // Only the file's first three bytes are checked, not its whole content.
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, File.ReadAllBytes(path).Take(3));
                // Saving leaves the signature page on top.
                Assert.Same(page, phone.Top);

                // Shown as the incident pages show a stored signature.
                phone.Do(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new SignaturePopup(), true);
                    // The popup is pushed first, and ?. skips the call if no ShowImageAction has
                    // been set.
                    SignaturePopupViewModel.ShowImageAction?.Invoke(saved, "Oliver Grant");
                });
                var popup = phone.Vm<SignaturePopupViewModel>();
                Assert.Equal("Oliver Grant", popup.Name);
                // The image source is the file under PicturesPath with the saved name.
                Assert.Equal(path, Assert.IsType<FileImageSource>(popup.SignatureImage).File);
                phone.Execute(popup.CloseCommand);
                Assert.Equal(0, Popups(phone));
                // Closing the popup returns to the signature page.
                Assert.Same(page, phone.Top);
            }
        }

        [Fact]
        public async Task PlatformClassesDoWhatSignInAndThePhotoGridAskOfThem()
        {
            using (var phone = new Phone(_server))
            {
                Assert.IsType<LoadingView>(Loading.LoadingView);

                // Sign-in hides the keyboard first, with nothing focused and with a focused field.
                phone.SignIn("", "");
                // With empty fields, sign-in shows this message and goes no further.
                Assert.Equal("Please enter an Email and Password", phone.Vm<LoginPageViewModel>().MsgText);
                // Giving the current activity a focused view makes the second sign-in take the
                // path where the keyboard is hidden from a focused field.
                phone.Do(() => ((Android.App.Activity)Android.App.Application.Context).CurrentFocus = new Android.Views.View());
                phone.SignIn(Phone.Email, Phone.Password);
                Assert.IsType<ReportsPage>(phone.Top);

                // The photo grid of an open incident takes a picture: the camera stores it and sends
                // its name, the grid stores the photo and the image processor makes its thumbnail.
                var incident = phone.AddIncident(IncidentStatus.InProgress);
                // The grid acts on the incident set here, so it must be set before the view model
                // is created.
                phone.Do(() => ReportsPageViewModel.IncidentReporting = IMUtil.Incidents.Single());
                var grid = phone.Get(() => new Locator().AddPhotoViewModel);
                string sent = null;
                var listener = new object();
                // The subscription is made before the command runs so the captured name is caught,
                // and it is removed in finally so the handler does not outlive the test.
                MessagingCenter.Subscribe<ICameraCapture, string>(listener, AddPhotoViewModel.PHOTOCAPTURED, (camera, name) => sent = name);
                try
                {
                    phone.Execute(grid.AddPhotoCommand);
                }
                finally
                {
                    MessagingCenter.Unsubscribe<ICameraCapture, string>(listener, AddPhotoViewModel.PHOTOCAPTURED);
                }
                // Photo names are seventeen digits then .jpg, which differs from the signature
                // names.
                Assert.Matches(@"^\d{17}\.jpg$", sent);
                Assert.Contains(sent, phone.Get(() => IMUtil.GetPhotoData(incident.Id).Select(p => p.ImageFileName).ToList()));
                var picture = Path.Combine(AppSettings.PicturesPath, sent);
                // ChangeExtension with null strips .jpg, so a picture named 123.jpg has the
                // thumbnail 123_thumb.jpg.
                var thumbnail = Path.ChangeExtension(picture, null) + "_thumb.jpg";
                using (var full = SKBitmap.Decode(picture))
                using (var small = SKBitmap.Decode(thumbnail))
                {
                    // The thumbnail must be smaller on both sides and keep the picture's aspect
                    // ratio to two decimal places.
                    Assert.True(small.Width < full.Width && small.Height < full.Height, $"{small.Width}x{small.Height} from {full.Width}x{full.Height}");
                    Assert.Equal((double)full.Width / full.Height, (double)small.Width / small.Height, 2);
                }

                // The photo viewer reads the picture (or its thumbnail) as a stream at its start.
                var files = Xamarin.Forms.DependencyService.Get<IFileSystem>();
                foreach (var (original, path) in new[] { (true, picture), (false, thumbnail) })
                {
                    // The third argument picks the full picture (true) or the thumbnail (false),
                    // and each is compared with its own file.
                    var stream = Assert.IsAssignableFrom<Stream>(await files.GetImageBytesAsync(sent, string.Empty, original, true));
                    Assert.True(stream.CanSeek);
                    Assert.Equal(0, stream.Position);
                    // The stream must be seekable and start at 0, and its bytes must equal the
                    // file's bytes.
                    Assert.Equal(File.ReadAllBytes(path), new BinaryReader(stream).ReadBytes((int)stream.Length));
                }

                // EXIF orientation 6 turns the picture a quarter right: its top-left corner goes top-right.
                using (var bitmap = new SKBitmap(64, 48))
                {
                    // The bitmap is 64 by 48 and white, with a red 16 by 16 square at its top-left
                    // corner.
                    bitmap.Erase(SKColors.White);
                    for (int x = 0; x < 16; x++)
                        for (int y = 0; y < 16; y++)
                            bitmap.SetPixel(x, y, SKColors.Red);
                    var turned = (SKBitmap)AppSettings.ImageProcessor.SetImageOrientation(bitmap, "6");
                    // Orientation 6 swaps the sides, so 64x48 becomes 48x64.
                    Assert.Equal((48, 64), (turned.Width, turned.Height));
                    // After the turn the red square spans x from 32 to 47 and y from 0 to 15, so
                    // (40, 8) is red and (8, 8) is white.
                    Assert.Equal(SKColors.Red, turned.GetPixel(40, 8));
                    Assert.Equal(SKColors.White, turned.GetPixel(8, 8));
                }
            }
        }
    }
}
