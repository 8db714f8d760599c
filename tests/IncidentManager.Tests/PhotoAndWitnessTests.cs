/*
 * Tests photo handling and the witness step of editing an incident through the Phone driver. Each
 * test seeds an incident and signs in, then steps through the editor with EditUpTo, to the photo
 * details page at 2 or the witness page at 3. It then runs view model commands and checks the page
 * on top, the files under AppSettings.PicturesPath and the stored records read back through IMUtil
 * on the main thread. The tests cover taking, viewing and deleting a photo, the read-only rules of
 * a closed incident, adding, removing and signing witnesses, and previewing and completing an
 * incident so it waits for upload.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.Signature.Views;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Models;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// Shares the collection's server fixture, so these tests run one at a time with the other
    /// phone test classes.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class PhotoAndWitnessTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public PhotoAndWitnessTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task APhotoIsTakenWithItsThumbnailViewedAndDeletedOnlyOnceConfirmed()
        {
            using (var phone = new Phone(_server))
            {
                // Seeded before SignIn, so the app picks the incident up without a restart; the
                // closed-incident test below seeds after signing in and calls Start again instead.
                var incident = phone.Seed(1, IncidentStatus.InProgress, "Yard", "Bruised knee", IncidentSteps.Staff());
                phone.SignIn(Phone.Email, Phone.Password);
                phone.EditUpTo(2);
                phone.Execute(phone.Vm<PhotoDetailsPageViewModel>().PhotoCommand);
                var photos = phone.Vm<AddPhotoViewModel>();
                // With no photos the page shows its empty message, which is expected to hide once
                // a photo is added.
                Assert.True(photos.IsMessageVisible);

                // Exactly one item appears, and its file name locates both the picture and a
                // thumbnail named with "_thumb.jpg" in place of the extension, e.g. IMG_1.jpg
                // gives IMG_1_thumb.jpg.
                phone.Execute(photos.AddPhotoCommand);
                var name = Assert.Single(photos.PhotoItems).Photo.ImageFileName;
                var picture = Path.Combine(AppSettings.PicturesPath, name);
                var thumb = Path.Combine(AppSettings.PicturesPath, Path.GetFileNameWithoutExtension(name) + "_thumb.jpg");
                Assert.True(File.Exists(picture));
                // DecodeBounds reads only the image header, enough to check the thumbnail is 300
                // by 225 pixels.
                Assert.Equal((300, 225), (SKBitmap.DecodeBounds(thumb).Width, SKBitmap.DecodeBounds(thumb).Height));
                Assert.Equal(thumb, ((FileImageSource)photos.PhotoItems[0].Image).File);
                // The database holds one photo record, tied to the seeded incident.
                Assert.Equal(incident.IncidentId, Assert.Single(phone.Get(() => IMUtil.GetPhotoData(incident.IncidentId))).EntityID);
                // The printed screen shows the thumbnail as an "(image name)" line.
                Assert.Contains(phone.Screen(), l => l.Contains("(image " + Path.GetFileName(thumb) + ")"));
                Assert.False(photos.IsMessageVisible);

                phone.HardwareBack();
                // Going back refreshes the count text, singular for one photo.
                Assert.Equal("1 photo", phone.Vm<PhotoDetailsPageViewModel>().PhotosCount);
                phone.Execute(phone.Vm<PhotoDetailsPageViewModel>().PhotoCommand);
                photos = phone.Vm<AddPhotoViewModel>();
                // PhotoCommand takes the tapped item as its parameter and opens the full-size
                // viewer for it.
                phone.Execute(photos.PhotoCommand, Assert.Single(photos.PhotoItems));
                Assert.IsType<PhotoViewPage>(phone.Top);
                var viewer = phone.Vm<PhotoViewPageViewModel>();
                // The viewer serves the picture as a seekable stream whose bytes must equal the
                // file on disk.
                var stream = await ((StreamImageSource)viewer.Image).Stream(CancellationToken.None);
                Assert.True(stream.CanSeek);
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                Assert.Equal(File.ReadAllBytes(picture), bytes.ToArray());

                phone.Execute(viewer.DeleteCommand);
                // Declining the confirmation leaves the viewer open and the file in place; only
                // the second, confirmed delete removes anything.
                Assert.Equal("Do you want delete the photo?", phone.Answer(false));
                Assert.IsType<PhotoViewPage>(phone.Top);
                Assert.True(File.Exists(picture));
                phone.Execute(viewer.DeleteCommand);
                phone.Answer(true);

                // After the confirmed delete the viewer closes back to the same list view model,
                // now empty. Picture, thumbnail and record are gone, and GetPhotoData returns null
                // rather than an empty list.
                Assert.IsType<AddPhotoView>(phone.Top);
                Assert.Empty(photos.PhotoItems);
                Assert.True(photos.IsMessageVisible);
                Assert.False(File.Exists(picture));
                Assert.False(File.Exists(thumb));
                Assert.Null(phone.Get(() => IMUtil.GetPhotoData(incident.IncidentId)));
                phone.HardwareBack();
                // The count text uses the plural for zero.
                Assert.Equal("0 photos", phone.Vm<PhotoDetailsPageViewModel>().PhotosCount);
            }
        }

        [Fact]
        public void AClosedIncidentsPhotosCannotBeAddedOrDeleted()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                // Seeded after sign-in, so Start relaunches the app to load the closed incident
                // and its seeded photo.
                var incident = phone.Seed(1, IncidentStatus.Closed, "Yard", "Bruised knee", IncidentSteps.Staff());
                phone.SeedPhoto(incident.IncidentId, "IMG_1.jpg");
                phone.Start();
                phone.EditUpTo(2);
                // Fields are disabled on a closed incident.
                Assert.False(phone.Vm<PhotoDetailsPageViewModel>().IsFieldEnabled);
                phone.Execute(phone.Vm<PhotoDetailsPageViewModel>().PhotoCommand);
                var photos = phone.Vm<AddPhotoViewModel>();

                // Adding and deleting are both refused with an alert, and the photo file and its
                // record both stay.
                phone.Execute(photos.AddPhotoCommand);
                Assert.Equal("You cannot add photos", phone.Answer(true));
                Assert.Single(photos.PhotoItems);

                phone.Execute(photos.PhotoCommand, photos.PhotoItems[0]);
                var viewer = phone.Vm<PhotoViewPageViewModel>();
                Assert.False(viewer.IsFieldEnabled);
                phone.Execute(viewer.DeleteCommand);
                Assert.Equal("Cannot delete the photo.", phone.Answer(true));
                Assert.True(File.Exists(Path.Combine(AppSettings.PicturesPath, "IMG_1.jpg")));
                Assert.Single(phone.Get(() => IMUtil.GetPhotoData(incident.IncidentId)));
            }
        }

        [Fact]
        public void WitnessesAreAddedCheckedRemovedAndSignedAndBackSavesThem()
        {
            using (var phone = new Phone(_server))
            {
                var incident = phone.Seed(1, IncidentStatus.InProgress, "Yard", "Bruised knee", IncidentSteps.Staff());
                phone.SignIn(Phone.Email, Phone.Password);
                phone.EditUpTo(3);
                var page = phone.Vm<WitnessPageViewModel>();
                // The step opens with the reporter's name and phone, editable and without a back
                // button; the same name is checked as ReportedByName at the end.
                Assert.Equal(("Anna Active", "+44 113 496 0001", true, false), (page.Name, page.Phone, page.IsFieldEnabled, page.IsBackButtonVisible));
                // Two sections of the same accordion: one holds the add button (WitnessCommand,
                // IsWitnessEnabled), the other the witness list with its remove and sign commands.
                var header = phone.Section<EmployeeClosedViewModel>(() => WitnessPage.WitnessAccordin, true);
                var witnesses = phone.Section<WitnessOpenedViewModel>(() => WitnessPage.WitnessAccordin);

                // Opens the add popup, sets name and number inside Do so the page settles after
                // the change, presses Done and returns the popup view model so the test can keep
                // using it when Done is refused.
                AddWitnessViewModel Add(string name, string number)
                {
                    phone.Execute(header.WitnessCommand);
                    var add = phone.Vm<AddWitnessViewModel>();
                    phone.Do(() =>
                    {
                        add.WitnessName = name;
                        add.ContactNumber = number;
                    });
                    phone.Execute(add.DoneCommand);
                    return add;
                }

                // Validation order: with nothing entered the popup asks for a witness, a typed
                // name without a number asks for all fields, and picking a known person fills
                // their number so Done then closes the popup.
                var popup = Add(null, null);
                Assert.Equal("Please select any one Witness.", phone.Answer(true));
                phone.Do(() => popup.WitnessName = "Tom Typed");
                phone.Execute(popup.DoneCommand);
                Assert.Equal("Please fill all the fields.", phone.Answer(true));
                phone.Do(() => popup.Witness = popup.WitnessList.Single(p => p.FullName == "Chloe Martin"));
                Assert.Equal("+353 1 555 0104", popup.ContactNumber);
                phone.Execute(popup.DoneCommand);
                Assert.IsType<WitnessPage>(phone.Top);
                // The second add differs only in letter case and is still rejected as a duplicate;
                // Cancel then closes the popup that stayed open.
                Add("Tom Typed", "0722");
                Add("tom typed", "0722");
                Assert.Equal("This witness already exists", phone.Answer(true));
                phone.Execute(phone.Vm<AddWitnessViewModel>().CancelCommand);
                // A person picked from the list keeps their PersonID (2004 here), while a typed
                // witness gets 0.
                Assert.Equal(new[] { ("Chloe Martin", 2004), ("Tom Typed", 0) }, witnesses.WitnessList.Select(p => (p.FullName, p.PersonID)));

                // Removing the first row leaves only Tom, who is then signed on the pad; the
                // signature image lands in PicturesPath under the name held in SignName.
                phone.Execute(witnesses.RemoveCommand, IncidentSteps.Row(witnesses.WitnessList[0]));
                var tom = Assert.Single(witnesses.WitnessList);
                phone.Execute(witnesses.SignCommand, IncidentSteps.Row(tom));
                phone.SignOnPad();
                Assert.IsType<WitnessPage>(phone.Top);
                Assert.True(File.Exists(Path.Combine(AppSettings.PicturesPath, tom.SignName)));
                // Signing again reopens the popup for the same witness, which Close dismisses.
                phone.Execute(witnesses.SignCommand, IncidentSteps.Row(tom));
                Assert.IsType<SignaturePopup>(phone.Top);
                Assert.Equal("Tom Typed", phone.Vm<SignaturePopupViewModel>().Name);
                phone.Execute(phone.Vm<SignaturePopupViewModel>().CloseCommand);

                // Back leaves the step and saves: the single stored mapped person carries the
                // typed name, number and signature file, so the removal was saved too.
                phone.Execute(page.BackCommand);
                Assert.IsType<PhotoDetailsPage>(phone.Top);
                var stored = Assert.Single(phone.Get(() => IMUtil.GetMappedPersons(incident.IncidentId, new[] { 3 })));
                Assert.Equal(("Tom Typed", "0722", tom.SignName), (stored.NonEmployeeName, stored.NonEmployeePhone, stored.Signature));
                Assert.Equal("Anna Active", Assert.Single(phone.Get(() => IMUtil.Incidents)).ReportedByName);
            }
        }

        [Fact]
        public void PreviewShowsTheReportAndCompleteClosesTheIncidentAndQueuesItForUpload()
        {
            using (var phone = new Phone(_server))
            {
                // Seeded with a witness in addition to the staff people.
                var incident = phone.Seed(1, IncidentStatus.InProgress, "Yard", "Bruised knee", IncidentSteps.Staff(),
                    new Person { FullName = "Wendy Witness", Phone = "0733", PersonTypeID = (int)PersonType.Witness });
                phone.SignIn(Phone.Email, Phone.Password);
                phone.EditUpTo(3);
                var page = phone.Vm<WitnessPageViewModel>();
                var header = phone.Section<EmployeeClosedViewModel>(() => WitnessPage.WitnessAccordin, true);
                var witnesses = phone.Section<WitnessOpenedViewModel>(() => WitnessPage.WitnessAccordin);
                Assert.Equal("Wendy Witness", Assert.Single(witnesses.WitnessList).FullName);

                // The preview renders HTML with the witness, the description and a phone number
                // from the seeded data, and the printed screen shows the reporter; HardwareBack
                // returns to the witness step.
                phone.Execute(page.PreviewCommand);
                Assert.IsType<PreviewPage>(phone.Top);
                var html = phone.Vm<PreviewPageViewModel>().ReportSource.Html;
                Assert.Contains("Wendy Witness", html);
                Assert.Contains("Bruised knee", html);
                Assert.Contains("+44 113 496 0101", html);
                Assert.Contains(phone.Screen(), l => l.Contains("Anna Active"));
                phone.HardwareBack();

                // Declining the confirmation queues nothing; accepting shows a saved alert, closes
                // the incident and leaves uploads pending.
                phone.Execute(page.CompleteCommand);
                Assert.Equal("Do you want to complete the incident? It cannot be edited afterwards.", phone.Answer(false));
                Assert.False(phone.Get(() => AppSettings.SyncData.HasPendingUploads()));
                phone.Execute(page.CompleteCommand);
                phone.Answer(true);
                Assert.Equal("The Incident has been saved sucessfully", phone.Answer(true));

                Assert.Equal((int)IncidentStatus.Closed, Assert.Single(phone.Get(() => IMUtil.Incidents)).IncidentStatusID);
                Assert.True(phone.Get(() => AppSettings.SyncData.HasPendingUploads()));
                // Once closed, fields, removing and adding are locked while the back button shows.
                Assert.Equal((false, true, false, false), (page.IsFieldEnabled, page.IsBackButtonVisible, witnesses.IsRemoveEnabled, header.IsWitnessEnabled));

                // Finish returns to the reports list with no sync item current, and the row shows
                // the completed image.
                phone.Execute(page.FinishCommand);
                Assert.IsType<ReportsPage>(phone.Top);
                Assert.Null(SyncService.Instance.CurrentItemId);
                Assert.Equal("property_complete.png", Assert.Single(phone.Vm<ReportsPageViewModel>().IncidentList).ProgressImage);
            }
        }
    }
}
