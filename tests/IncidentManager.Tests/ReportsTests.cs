/*
 * Tests the reports list that the app shows after sign-in: its empty state, the rows built from
 * seeded incidents, adding and opening incidents, deleting one with its files, and refreshing a
 * changed row. Incidents are seeded through the Phone driver. The app is then relaunched or signed
 * in so the list loads them. The checks compare view model properties with the lines printed for
 * the screen.
 */
using System.IO;
using System.Linq;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    [Collection(PhoneCollection.Name)]
    public class ReportsTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public ReportsTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ListShowsEachIncidentsTypeDatePeopleAndProgressOrTheEmptyLabel()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var empty = phone.Vm<ReportsPageViewModel>();
                Assert.True(empty.IsEmptyLabelVisible);
                Assert.False(empty.IsDataVisible);
                // This overload matches a whole printed line exactly, unlike the predicate forms
                // below, which match part of a line.
                Assert.Contains("No reports are available!", phone.Screen());

                // Seeded after sign-in, so Start relaunches the app to load them; the open
                // incident has no name and its row shows "Incident <id>" instead.
                var open = phone.Seed(1, IncidentStatus.InProgress, null, null, IncidentSteps.Staff(), new Person { FullName = "Pat Public", Phone = "0700", PersonTypeID = 2 });
                var closed = phone.Seed(4, IncidentStatus.Closed, "Main Hall");
                phone.Start();

                var reports = phone.Vm<ReportsPageViewModel>();
                Assert.True(reports.IsDataVisible);
                Assert.False(reports.IsEmptyLabelVisible);
                // Rows are read on the main thread, which owns the list.
                var rows = phone.Get(() => reports.IncidentList.Select(i => (i.Incident.IncidentId, i.Name, i.IncidentTypeName, i.Date, i.PeopleCount, i.ProgressImage)).ToList());
                // The closed incident is listed first; PeopleCount is text, "2" for the open
                // incident and "0" for the closed one, which was seeded without people.
                Assert.Equal(new[]
                {
                    (closed.IncidentId, "Main Hall", "Fire", "01/12/2025 09:30", "0", "property_complete.png"),
                    (open.IncidentId, "Incident " + open.IncidentId, "Slip/Trip/Fall", "01/12/2025 09:30", "2", "property_inprogress.png")
                }, rows);
                var screen = phone.Screen();
                Assert.DoesNotContain("No reports are available!", screen);
                // Each row prints its image, name, type, date and people count separated by " | ".
                Assert.Contains(screen, l => l.Contains("(image property_complete.png) | Main Hall | Fire | 01/12/2025 09:30 | 0"));
                Assert.Contains(screen, l => l.Contains("(image property_inprogress.png) | Incident " + open.IncidentId + " | Slip/Trip/Fall | 01/12/2025 09:30 | 2"));
            }
        }

        [Fact]
        public void AddOpensANewIncidentAndARowAsksToEditOrView()
        {
            using (var phone = new Phone(_server))
            {
                var stored = phone.Seed(2, IncidentStatus.InProgress, "Loading Bay", null, IncidentSteps.Staff());
                phone.SignIn(Phone.Email, Phone.Password);

                // Add starts a new incident in the static IncidentReporting with id 0, InProgress
                // status and no type chosen; Back returns to the list.
                phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
                Assert.IsType<AddIncidentDetailsPage>(phone.Top);
                Assert.Equal((0, (int)IncidentStatus.InProgress), (ReportsPageViewModel.IncidentReporting.IncidentId, ReportsPageViewModel.IncidentReporting.IncidentStatusID));
                Assert.Null(phone.Vm<AddIncidentPageViewModel>().IncidentType);
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);
                Assert.IsType<ReportsPage>(phone.Top);

                var reports = phone.Vm<ReportsPageViewModel>();
                // GridCommand reads the row from the tapped Grid's BindingContext; answering yes
                // picks edit and loads the stored incident into IncidentReporting.
                phone.Execute(reports.GridCommand, new Grid { BindingContext = reports.IncidentList[0] });
                Assert.Equal("Do you want to view/edit this incident?", phone.Answer(true));
                Assert.IsType<AddIncidentDetailsPage>(phone.Top);
                Assert.Equal(stored.IncidentId, ReportsPageViewModel.IncidentReporting.IncidentId);
                Assert.Equal("Manual Handling", phone.Vm<AddIncidentPageViewModel>().IncidentType.IncidentTypeName);
                Assert.Equal("Oliver Grant", Assert.Single(phone.Section<EmployeeOpenedViewModel>(() => AddIncidentDetailsPage.EmployeeAccordin).EmployeeList).FullName);
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);

                // OpenRow with edit false picks view, which opens a preview that has finished
                // loading.
                phone.OpenRow(0, edit: false);
                Assert.IsType<PreviewPage>(phone.Top);
                Assert.False(phone.Vm<PreviewPageViewModel>().IsLoading);
                Assert.Contains(phone.Screen(), l => l.Contains("Loading Bay"));
            }
        }

        [Fact]
        public void DeleteAsksFirstThenRemovesTheIncidentWithItsPeopleAndFiles()
        {
            using (var phone = new Phone(_server))
            {
                // The staff signature file name is seeded, and the test writes a one-byte file for
                // it so that all three files can be checked.
                var incident = phone.Seed(1, IncidentStatus.InProgress, null, null, IncidentSteps.Staff(sign: "20251201094500_Sign.jpg"));
                var photo = phone.SeedPhoto(incident.IncidentId, "IMG_1.jpg");
                var files = new[] { "IMG_1.jpg", "IMG_1_thumb.jpg", "20251201094500_Sign.jpg" }.Select(f => Path.Combine(AppSettings.PicturesPath, f)).ToArray();
                File.WriteAllBytes(files[2], new byte[] { 1 });
                phone.SignIn(Phone.Email, Phone.Password);
                var reports = phone.Vm<ReportsPageViewModel>();

                // Declining keeps the row and the files.
                phone.Execute(reports.DeleteCommand, IncidentSteps.Row(reports.IncidentList[0]));
                Assert.Equal("Do you want to delete the incident?", phone.Answer(false));
                Assert.Single(reports.IncidentList);
                Assert.All(files, f => Assert.True(File.Exists(f)));

                phone.Execute(reports.DeleteCommand, IncidentSteps.Row(reports.IncidentList[0]));
                phone.Answer(true);
                // Confirming empties the list and shows the empty label, deletes picture,
                // thumbnail and signature, and removes the incident, people and photo records,
                // which read back as null.
                Assert.Empty(reports.IncidentList);
                Assert.True(reports.IsEmptyLabelVisible);
                Assert.All(files, f => Assert.False(File.Exists(f)));
                Assert.Null(phone.Get(() => IMUtil.Incidents));
                Assert.Null(phone.Get(() => IMUtil.GetMappedPersons(incident.IncidentId, new[] { 1 })));
                Assert.Null(phone.Get(() => IMUtil.GetPhotoData(incident.IncidentId)));
            }
        }

        [Fact]
        public void AChangedIncidentReplacesAndFlashesOnlyItsRowWhenTheListReappears()
        {
            using (var phone = new Phone(_server))
            {
                phone.Seed(1, IncidentStatus.InProgress, "Yard", null, IncidentSteps.Staff());
                phone.Seed(2, IncidentStatus.InProgress, "Office", null, IncidentSteps.Staff());
                phone.SignIn(Phone.Email, Phone.Password);
                var reports = phone.Vm<ReportsPageViewModel>();
                Assert.DoesNotContain(phone.Screen(), l => l.Contains("(flash)"));
                // Snapshot of the row objects, to check by reference that the untouched row is
                // kept rather than rebuilt.
                var before = reports.IncidentList.ToList();

                // Changing the type, going Next and then Back twice returns to the list with the
                // second incident changed.
                phone.OpenRow(1, edit: true);
                var add = phone.Vm<AddIncidentPageViewModel>();
                phone.Do(() => add.IncidentType = add.IncidentTypeList.Single(t => t.IncidentTypeName == "Vehicle"));
                phone.Execute(add.NextCommand);
                phone.Execute(phone.Vm<LocationPageViewModel>().BackCommand);
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);

                Assert.IsType<ReportsPage>(phone.Top);
                Assert.Same(before[0], reports.IncidentList[0]);
                Assert.Equal("Vehicle", reports.IncidentList[1].IncidentTypeName);
                // Row header lines contain "] row "; only the changed second row ends with the
                // flash marker and its colour.
                var headers = phone.Screen().Where(l => l.Contains("] row ")).ToList();
                Assert.Equal(2, headers.Count);
                Assert.DoesNotContain("(flash)", headers[0]);
                Assert.Matches(@"\(flash\) #B2FF0000$", headers[1]);

                // The flash ends after half a second.
                System.Threading.Thread.Sleep(700);
                phone.Settle();
                Assert.DoesNotContain(phone.Screen(), l => l.Contains("(flash)"));
            }
        }
    }
}
