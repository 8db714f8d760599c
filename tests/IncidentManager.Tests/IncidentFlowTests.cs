/*
 * Drives the incident pages through the Phone helper as a user would. It covers the add-incident
 * checks and the people sections, Back with and without changes, the location step with its
 * building picker, and the injuries step. View models are changed inside phone.Do and commands run
 * with phone.Execute. Alerts are answered with phone.Answer, which returns their text. Each test
 * checks both the page now on top and what IMUtil has stored, since several steps save the
 * incident as in progress when the user goes back.
 */
using System;
using System.IO;
using System.Linq;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using Eldavel.Mobile.Shared.Forms.Components.Signature.Views;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.Models;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using IncidentManager.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which these need because they read static
    /// state such as IMUtil.Incidents and DataModel.AddEmployeeList.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class IncidentFlowTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public IncidentFlowTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void NextChecksTypeTimeSeverityAndPeopleThenStoresTheIncidentAndOpensTheLocation()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
                var add = phone.Vm<AddIncidentPageViewModel>();

                // Taps Next and accepts the alert, returning its text; each call shows the first
                // check still failing, so the asserts below follow the order the page checks in.
                string Next()
                {
                    phone.Execute(add.NextCommand);
                    return phone.Answer(true);
                }

                Assert.Equal("Please choose the incident type and continue.", Next());
                phone.Do(() => add.IncidentType = add.IncidentTypeList.Single(t => t.IncidentTypeName == "Near Miss"));
                // The future-time check only runs when five minutes from now is still today: at
                // 23:57 the new time would be 00:02, which as a time of day is earlier than now
                // and would pass.
                var later = DateTime.Now.AddMinutes(5);
                if (later.Date == DateTime.Today)
                {
                    phone.Do(() => add.TimeOfIncident = new TimeSpan(later.Hour, later.Minute, 0));
                    Assert.Equal("Time of incident should be lesser than the current time.", Next());
                }
                phone.Do(() => add.TimeOfIncident = TimeSpan.Zero);
                Assert.Equal("Please select the severity type and continue.", Next());
                phone.Do(() => add.SeverityType = add.SeverityList.Single(s => s.SeverityTypeName == "Moderate"));
                Assert.Equal("Please add the information of affected employee/non-employee and continue.", Next());
                // After four failed checks no incident has been stored.
                Assert.Null(phone.Get(() => IMUtil.Incidents));

                phone.AddNonEmployee("Contractor", "Carl Contractor", "0711");
                phone.Execute(add.NextCommand);

                // Once a person is added, Next stores the incident and opens the location page;
                // the chosen Near Miss and Moderate come back as ids 5 and 2, the date as
                // dd/MM/yyyy and the zero time as 00:00.
                Assert.IsType<LocationPage>(phone.Top);
                var incident = Assert.Single(phone.Get(() => IMUtil.Incidents));
                Assert.Equal((5, 2, DateTime.Today.ToString("dd/MM/yyyy"), "00:00", (int)IncidentStatus.InProgress),
                    (incident.IncidentTypeID, incident.SeverityTypeID, incident.IncidentDate, incident.IncidentTime, incident.IncidentStatusID));
                // The stored incident also becomes the one the reports page holds for the next
                // steps.
                Assert.Equal(incident.IncidentId, ReportsPageViewModel.IncidentReporting.IncidentId);
                var person = Assert.Single(phone.Get(() => IMUtil.GetMappedPersons(incident.IncidentId, new[] { 1, 2, 3, 4, 5, 6 })));
                // A non-employee keeps its name and phone in the mapping row with no PersonID, and
                // Contractor is stored as person type 4.
                Assert.Equal((4, "Carl Contractor", "0711", (int?)null), (person.PersonTypeID, person.NonEmployeeName, person.NonEmployeePhone, person.PersonID));
            }
        }

        [Fact]
        public void PeopleAreAddedRemovedSignedAndTheirSignaturesShown()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
                var employees = phone.Section<EmployeeOpenedViewModel>(() => AddIncidentDetailsPage.EmployeeAccordin);
                var others = phone.Section<NonEmployeeOpenedViewModel>(() => AddIncidentDetailsPage.NonEmployeeAccordin);

                // Done with no employee chosen gives an alert, and Cancel then closes the picker
                // without adding anyone.
                phone.Execute(phone.Section<EmployeeClosedViewModel>(() => AddIncidentDetailsPage.EmployeeAccordin, true).AddEmployeeCommand);
                phone.Execute(phone.Vm<AddEmployeeViewModel>().DoneCommand);
                Assert.Equal("Please select the employee.", phone.Answer(true));
                phone.Execute(phone.Vm<AddEmployeeViewModel>().CancelCommand);
                phone.AddEmployee("Sean Murphy");
                phone.AddEmployee("Priya Shah");
                // The section shows Priya Shah before Sean Murphy even though she was added
                // second.
                Assert.Equal(new[] { "Priya Shah", "Sean Murphy" }, employees.EmployeeList.Select(p => p.FullName));
                phone.Execute(phone.Section<EmployeeClosedViewModel>(() => AddIncidentDetailsPage.EmployeeAccordin, true).AddEmployeeCommand);
                // The picker no longer offers either of the two added employees.
                Assert.Equal(new[] { "Chloe Martin", "Oliver Grant" }, phone.Vm<AddEmployeeViewModel>().EmployeeItems.Select(p => p.FullName));
                phone.Execute(phone.Vm<AddEmployeeViewModel>().CancelCommand);
                // Row wraps the item as the binding context the command reads; removing row 1
                // drops Sean Murphy and leaves Priya Shah alone in DataModel.AddEmployeeList.
                phone.Execute(employees.RemoveCommand, IncidentSteps.Row(employees.EmployeeList[1]));
                Assert.Equal("Priya Shah", Assert.Single(DataModel.AddEmployeeList).FullName);

                // A missing person type fails the field check.
                phone.AddNonEmployee(null, "Pat Public", "0700");
                Assert.Equal("Please fill all the fields.", phone.Answer(true));
                phone.Execute(phone.Vm<AddNonEmployeeViewModel>().CancelCommand);
                phone.AddNonEmployee("Member of Public", "Pat Public", "0700");
                // The same name and phone under another person type counts as a duplicate, so only
                // the first Pat Public is kept.
                phone.AddNonEmployee("Site Visitor", "Pat Public", "0700");
                Assert.Equal("This non-employee already exists", phone.Answer(true));
                phone.Execute(phone.Vm<AddNonEmployeeViewModel>().CancelCommand);
                var pat = Assert.Single(others.NonEmployeeList);
                Assert.Equal(("Member of Public", "Pat Public", "0700"), (pat.PersonTypeName, pat.FullName, pat.Phone));

                // Signing a person without a signature opens the pad; after DONE the details page
                // returns and the signature is saved in the pictures folder as a _Sign.jpg file
                // named on the row.
                phone.Execute(employees.SignCommand, IncidentSteps.Row(employees.EmployeeList[0]));
                phone.SignOnPad();
                Assert.IsType<AddIncidentDetailsPage>(phone.Top);
                var sign = employees.EmployeeList[0].SignName;
                Assert.EndsWith("_Sign.jpg", sign);
                Assert.True(File.Exists(Path.Combine(AppSettings.PicturesPath, sign)));

                // Signing the same person again shows the saved signature in a popup instead of
                // the pad.
                phone.Execute(employees.SignCommand, IncidentSteps.Row(employees.EmployeeList[0]));
                Assert.IsType<SignaturePopup>(phone.Top);
                var shown = phone.Vm<SignaturePopupViewModel>();
                Assert.Equal("Priya Shah", shown.Name);
                Assert.Equal(Path.Combine(AppSettings.PicturesPath, sign), ((FileImageSource)shown.SignatureImage).File);
                phone.Execute(shown.CloseCommand);

                // Type, severity and a zero time are set only so Next passes and stores the
                // people.
                var add = phone.Vm<AddIncidentPageViewModel>();
                phone.Do(() =>
                {
                    add.IncidentType = add.IncidentTypeList[0];
                    add.SeverityType = add.SeverityList[0];
                    add.TimeOfIncident = TimeSpan.Zero;
                });
                phone.Execute(add.NextCommand);
                Assert.IsType<LocationPage>(phone.Top);
                // Rows are sorted by person type for a fixed order: the employee keeps id 2002 and
                // the signature file name, and the non-employee has no id and an empty signature.
                var stored = phone.Get(() => IMUtil.GetMappedPersons(ReportsPageViewModel.IncidentReporting.IncidentId, new[] { 1, 2, 3, 4, 5, 6 }))
                    .Select(p => (p.PersonTypeID, p.PersonID, p.NonEmployeeName, p.Signature)).OrderBy(p => p.PersonTypeID);
                Assert.Equal(new[] { (1, (int?)2002, "Priya Shah", sign), (2, (int?)null, "Pat Public", "") }, stored);
            }
        }

        [Fact]
        public void BackLeavesAtOnceWithoutChangesAndAsksBeforeDroppingThem()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
                // Kept so the test can check that this section is no longer in
                // CaseListControl.SizeAction once the page is left and opened again.
                var first = AddIncidentDetailsPage.EmployeeAccordin;
                // With nothing changed, Back returns straight to the reports page without an
                // alert.
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);
                Assert.IsType<ReportsPage>(phone.Top);

                phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
                // The replaced section is let go; the new one is held once.
                var sized = CaseListControl.SizeAction.GetInvocationList().Select(d => d.Target).ToList();
                Assert.DoesNotContain(first, sized);
                Assert.Single(sized, AddIncidentDetailsPage.EmployeeAccordin);
                phone.AddEmployee("Oliver Grant");
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);
                // After an employee is added, Back asks first; declining keeps the page, while
                // accepting returns to the reports list with nothing stored.
                Assert.Equal("Do you want to exit without saving your changes?", phone.Answer(false));
                Assert.IsType<AddIncidentDetailsPage>(phone.Top);
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().BackCommand);
                phone.Answer(true);
                Assert.IsType<ReportsPage>(phone.Top);
                Assert.Null(phone.Get(() => IMUtil.Incidents));
            }
        }

        [Fact]
        public void LocationNextChecksEachFieldInTurnAndHardwareBackSavesItInProgress()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                // StartIncident leaves a new incident with one employee on the location page.
                phone.StartIncident();
                var location = phone.Vm<LocationPageViewModel>();

                // Taps Next, accepts the alert and then fills the field it named, so each call's
                // message is the next check in the page's order.
                string Next(Action fill)
                {
                    phone.Execute(location.NextCommand);
                    var message = phone.Answer(true);
                    phone.Do(fill);
                    return message;
                }

                Assert.Equal("Please enter the location and continue.", Next(() => location.AddressText = "Car park"));
                Assert.Equal("Please enter the street and continue.", Next(() => location.StreetNameText = "Park Row"));
                Assert.Equal("Please enter the town and continue.", Next(() => location.TownText = "Leeds"));
                Assert.Equal("Please choose the country and continue.", Next(() => location.Country = location.Countries.Single(c => c.CountryCode == "GB")));
                // The description stays empty, so the location is still incomplete when the user
                // goes back.
                Assert.Equal("Please enter the incident description and continue.", Next(() => { }));

                // Hardware back on the location page saves the fields so far with an empty
                // description, keeps the incident in progress and sets the static
                // IsLocationInProgress flag.
                phone.HardwareBack();
                Assert.IsType<AddIncidentDetailsPage>(phone.Top);
                Assert.True(LocationPageViewModel.IsLocationInProgress);
                var stored = Assert.Single(phone.Get(() => IMUtil.Incidents));
                Assert.Equal(("Car park", "Park Row", "Leeds", "GB", "", (int)IncidentStatus.InProgress),
                    (stored.IncidentLocation, stored.Street, stored.Town, stored.CountryCode, stored.IncidentDesc, stored.IncidentStatusID));

                // Next from the add page reopens the location page with those fields restored;
                // once the description is filled, Next stores it and moves to the injuries page.
                phone.Execute(phone.Vm<AddIncidentPageViewModel>().NextCommand);
                location = phone.Vm<LocationPageViewModel>();
                Assert.Equal(("Car park", "Park Row", "Leeds", "GB"), (location.AddressText, location.StreetNameText, location.TownText, location.Country.CountryCode));
                phone.Do(() => location.IncidentDesc = "Slipped on ice");
                phone.Execute(location.NextCommand);
                Assert.IsType<PhotoDetailsPage>(phone.Top);
                Assert.Equal("Slipped on ice", Assert.Single(phone.Get(() => IMUtil.Incidents)).IncidentDesc);
            }
        }

        [Fact]
        public void ASiteAndBuildingFillAndLockTheAddressAndClearAsksThenEmptiesIt()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                phone.StartIncident();
                var location = phone.Vm<LocationPageViewModel>();

                // Opens the building popup from the location page and returns its view model.
                AddBuildingInfoViewModel Open()
                {
                    phone.Execute(location.OrganisationCommand);
                    Assert.IsType<AddBuildingInfoPopup>(phone.Top);
                    return phone.Vm<AddBuildingInfoViewModel>();
                }

                var popup = Open();
                // Buildings stay hidden until a site is chosen, and Done without a building gives
                // an alert.
                Assert.False(popup.IsBuildingVisible);
                phone.Execute(popup.DoneCommand);
                Assert.Equal("Please select the building", phone.Answer(true));
                phone.Do(() => popup.Site = popup.Sites.Single(s => s.SiteName == "Leeds Campus"));
                Assert.True(popup.IsBuildingVisible);
                Assert.Equal(new[] { "North Block", "South Block" }, popup.Buildings.Select(b => b.BuildingName));
                phone.Do(() => popup.Building = popup.Buildings[0]);
                phone.Execute(popup.DoneCommand);

                Assert.IsType<LocationPage>(phone.Top);
                // The chosen building fills the address fields and locks them, and the screen text
                // marks the location field as disabled.
                Assert.Equal(("1 Wellington Street North entrance", "North entrance", "Leeds", "GB", "LS1 4DL", false),
                    (location.AddressText, location.StreetNameText, location.TownText, location.Country?.CountryCode, location.PostCodeText, location.IsFieldEnabled));
                Assert.Contains(phone.Screen(), l => l.EndsWith("Enter Location: 1 Wellington Street North entrance (disabled)"));

                // Clear asks first; declining keeps the fields, while accepting empties them, sets
                // Country to null and unlocks them.
                phone.Execute(location.ClearCommand);
                Assert.Equal("Do you want to clear the site information?", phone.Answer(false));
                Assert.Equal("Leeds", location.TownText);
                phone.Execute(location.ClearCommand);
                phone.Answer(true);
                Assert.Equal(("", "", "", null, "", true),
                    (location.AddressText, location.StreetNameText, location.TownText, location.Country?.CountryCode, location.PostCodeText, location.IsFieldEnabled));

                // A second site and building replace the cleared ones; Next then stores building
                // id 21, region 2, country IE and the building's location text.
                popup = Open();
                phone.Do(() => popup.Site = popup.Sites.Single(s => s.SiteName == "Dublin Docks"));
                phone.Do(() => popup.Building = popup.Buildings.Single(b => b.BuildingName == "Harbour House"));
                phone.Execute(popup.DoneCommand);
                phone.Do(() => location.IncidentDesc = "Wet floor");
                phone.Execute(location.NextCommand);
                Assert.IsType<PhotoDetailsPage>(phone.Top);
                var stored = Assert.Single(phone.Get(() => IMUtil.Incidents));
                Assert.Equal((21, 2, "IE", "5 North Wall Quay Floor 2"), (stored.BuildingID, stored.RegionID, stored.CountryCode, stored.IncidentLocation));
            }
        }

        [Fact]
        public void AReopenedIncidentKeepsItsSiteAfterLocationsNext()
        {
            // The phone starts signed out, so the incident and its building and region are stored
            // before sign-in.
            using (var phone = new Phone(_server))
            {
                var incident = phone.Seed(1, IncidentStatus.InProgress, "5 North Wall Quay", null, IncidentSteps.Staff());
                phone.Do(() => { incident.BuildingID = 21; incident.RegionID = 2; IMUtil.UpdateIncident(incident); });
                phone.SignIn(Phone.Email, Phone.Password);
                // EditUpTo(2) opens the first row for editing and goes Next through the add and
                // location pages; passing the location page must not clear the stored building and
                // region.
                phone.EditUpTo(2);

                Assert.IsType<PhotoDetailsPage>(phone.Top);
                var stored = Assert.Single(phone.Get(() => IMUtil.Incidents));
                Assert.Equal((21, 2), (stored.BuildingID, stored.RegionID));
            }
        }

        [Fact]
        public void InjuriesNextChecksBothFieldsBackSavesAndThePhotoCountShows()
        {
            using (var phone = new Phone(_server))
            {
                var incident = phone.Seed(1, IncidentStatus.InProgress, "Yard", null, IncidentSteps.Staff());
                phone.SeedPhoto(incident.IncidentId, "IMG_1.jpg");
                phone.SeedPhoto(incident.IncidentId, "IMG_2.jpg");
                // The second photo's picture file is deleted, leaving its row and thumbnail
                // behind.
                File.Delete(Path.Combine(AppSettings.PicturesPath, "IMG_2.jpg"));
                phone.SignIn(Phone.Email, Phone.Password);
                phone.EditUpTo(2);

                var injuries = phone.Vm<PhotoDetailsPageViewModel>();
                // After the injuries page opens, only the photo with a file is counted, the
                // missing one's row is gone, its thumbnail is deleted and the screen reads 1
                // photo.
                Assert.Equal("1 photo", injuries.PhotosCount);
                Assert.Equal("IMG_1.jpg", Assert.Single(phone.Get(() => IMUtil.GetPhotoData(incident.IncidentId))).ImageFileName);
                Assert.False(File.Exists(Path.Combine(AppSettings.PicturesPath, "IMG_2_thumb.jpg")));
                Assert.Contains(phone.Screen(), l => l.Contains("| 1 photo |"));

                phone.Execute(injuries.NextCommand);
                Assert.Equal("Please enter the injuries sustained field and continue.", phone.Answer(true));
                // The trailing space is trimmed before the injuries are stored.
                phone.Do(() => injuries.InjuriesSustained = "Cut hand ");
                phone.Execute(injuries.NextCommand);
                Assert.Equal("Please enter the first aid/treatment field and continue.", phone.Answer(true));

                // Back from the injuries page saves what is filled in, sets IsInjuryInProgress and
                // returns to the location page.
                phone.Execute(injuries.BackCommand);
                Assert.IsType<LocationPage>(phone.Top);
                Assert.True(PhotoDetailsPageViewModel.IsInjuryInProgress);
                Assert.Equal("Cut hand", Assert.Single(phone.Get(() => IMUtil.Incidents)).InjuriesSustained);

                // Going forward again restores the saved injuries; once first aid is filled, Next
                // stores both and opens the witness page.
                phone.Execute(phone.Vm<LocationPageViewModel>().NextCommand);
                injuries = phone.Vm<PhotoDetailsPageViewModel>();
                Assert.Equal("Cut hand", injuries.InjuriesSustained);
                phone.Do(() => injuries.FirstAidTreatment = "Plaster");
                phone.Execute(injuries.NextCommand);
                Assert.IsType<WitnessPage>(phone.Top);
                var stored = Assert.Single(phone.Get(() => IMUtil.Incidents));
                Assert.Equal(("Cut hand", "Plaster"), (stored.InjuriesSustained, stored.FirstAidTreatment));
            }
        }
    }
}
