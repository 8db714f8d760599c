using System;
using System.IO;
using System.Linq;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.Components.AccordinView;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// Steps of the incident pages shared by the reports, incident and witness tests: the screen,
    /// the hardware back key, the sections of the people accordions, a signature drawn on the pad,
    /// stored incidents, and a new incident taken to the location step.
    /// </summary>
    internal static class IncidentSteps
    {
        /// <summary>
        /// The device screen as text, read on the main thread.
        /// </summary>
        public static string[] Screen(this Phone phone)
        {
            return phone.Get(() => TextDevice.Screen.Read().Lines.ToArray());
        }

        public static void HardwareBack(this Phone phone)
        {
            phone.Do(() => Application.Current.MainPage.SendBackButtonPressed());
        }

        /// <summary>
        /// The text of the alert on top; the alert stays open.
        /// </summary>
        public static string Alert(this Phone phone)
        {
            return phone.Vm<Eldavel.Mobile.Shared.Forms.ViewModels.AlertPopupViewModel>().AlertText;
        }

        /// <summary>
        /// The view model of the header (the add button) or of the list of a people section.
        /// </summary>
        public static T Section<T>(this Phone phone, Func<CaseListControl> accordion, bool header = false)
        {
            return phone.Get(() =>
            {
                var entry = accordion().m_entries[0];
                return (T)(header ? entry.Cell : entry.View).BindingContext;
            });
        }

        /// <summary>
        /// What a row's image hands its command: a bindable object whose context is the row.
        /// </summary>
        public static Image Row(object item)
        {
            return new Image { BindingContext = item };
        }

        public static void AddEmployee(this Phone phone, string name)
        {
            phone.Execute(phone.Section<EmployeeClosedViewModel>(() => AddIncidentDetailsPage.EmployeeAccordin, true).AddEmployeeCommand);
            var add = phone.Vm<AddEmployeeViewModel>();
            phone.Do(() => add.Employee = add.EmployeeItems.Single(e => e.FullName == name));
            phone.Execute(add.DoneCommand);
        }

        public static void AddNonEmployee(this Phone phone, string type, string name, string number)
        {
            phone.Execute(phone.Section<EmployeeClosedViewModel>(() => AddIncidentDetailsPage.NonEmployeeAccordin, true).AddNonEmployeeCommand);
            var add = phone.Vm<AddNonEmployeeViewModel>();
            phone.Do(() =>
            {
                add.PersonType = add.PersonTypes.SingleOrDefault(t => t.PersonTypeName == type);
                add.NonEmployeeName = name;
                add.ContactNumber = number;
            });
            phone.Execute(add.DoneCommand);
        }

        /// <summary>
        /// Draws a stroke on the signature page on top and taps DONE.
        /// </summary>
        public static void SignOnPad(this Phone phone)
        {
            var page = Assert.IsType<Eldavel.Mobile.Shared.Forms.Components.Signature.Views.SignaturePage>(phone.Top);
            phone.Do(() =>
            {
                page.FindByName<SignaturePadView>("sig_view").SignaturePadCanvas.AddStroke(new[] { new Point(20, 80), new Point(60, 30), new Point(100, 90) });
                ((IButtonController)page.FindByName<Button>("btn_save")).SendClicked();
            });
        }

        /// <summary>
        /// Stores an incident as the app would have, with its people.
        /// </summary>
        public static IncidentReporting Seed(this Phone phone, int typeId, IncidentStatus status, string location = null, string injuries = null, params Person[] people)
        {
            var incident = new IncidentReporting
            {
                IncidentTypeID = typeId,
                SeverityTypeID = 1,
                IncidentDate = "01/12/2025",
                IncidentTime = "09:30",
                IncidentStatusID = (int)status,
                CountryCode = location == null ? null : "GB",
                IncidentLocation = location,
                Street = location == null ? null : "Park Row",
                Town = location == null ? null : "Leeds",
                PostCode = location == null ? null : "LS1 5HD",
                IncidentDesc = location == null ? null : "Fell on the stairs",
                InjuriesSustained = injuries,
                FirstAidTreatment = injuries == null ? null : "Ice pack"
            };
            phone.Do(() =>
            {
                IMUtil.UpdateIncident(incident);
                foreach (var group in people.GroupBy(p => p.PersonTypeID))
                {
                    IMUtil.SaveMappedPersons(incident.IncidentId, new[] { group.Key }, group);
                }
            });
            return incident;
        }

        public static Person Staff(string name = "Oliver Grant", int id = 2001, string sign = null)
        {
            return new Person { PersonID = id, FullName = name, Phone = "+44 113 496 0101", PersonTypeID = 1, SignName = sign };
        }

        /// <summary>
        /// A picture file of the incident with its thumbnail, and its photo row.
        /// </summary>
        public static EntityPhoto SeedPhoto(this Phone phone, int incidentId, string name)
        {
            var photo = new EntityPhoto { EntityID = incidentId, ImageFileName = name, ImageExtension = "jpg", Timestamp = "01/12/2025 09:40:00.000" };
            phone.Do(() =>
            {
                Directory.CreateDirectory(AppSettings.PicturesPath);
                File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, name), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, Path.GetFileNameWithoutExtension(name) + "_thumb.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                Eldavel.Mobile.Data.PhotoData.InsertPhoto(photo);
            });
            return phone.Get(() => IMUtil.GetPhotoData(incidentId).Single(p => p.ImageFileName == name));
        }

        /// <summary>
        /// Taps the row of the reports list and answers EDIT (true) or VIEW (false).
        /// </summary>
        public static void OpenRow(this Phone phone, int row, bool edit)
        {
            var reports = phone.Vm<ReportsPageViewModel>();
            phone.Execute(reports.GridCommand, new Grid { BindingContext = phone.Get(() => reports.IncidentList[row]) });
            phone.Answer(edit);
        }

        /// <summary>
        /// Opens the incident of the list's first row for editing and goes Next through this many
        /// steps: 1 to the location, 2 to the injuries, 3 to the witnesses.
        /// </summary>
        public static void EditUpTo(this Phone phone, int steps)
        {
            phone.OpenRow(0, edit: true);
            phone.Execute(phone.Vm<AddIncidentPageViewModel>().NextCommand);
            if (steps > 1)
            {
                phone.Execute(phone.Vm<LocationPageViewModel>().NextCommand);
            }
            if (steps > 2)
            {
                phone.Execute(phone.Vm<PhotoDetailsPageViewModel>().NextCommand);
            }
        }

        /// <summary>
        /// From the reports list: a new incident with its type, an earlier time, its severity and
        /// one employee, taken on to the location step.
        /// </summary>
        public static void StartIncident(this Phone phone)
        {
            phone.Execute(phone.Vm<ReportsPageViewModel>().AddCommand);
            var add = phone.Vm<AddIncidentPageViewModel>();
            phone.AddEmployee("Oliver Grant");
            phone.Do(() =>
            {
                add.IncidentType = add.IncidentTypeList.Single(t => t.IncidentTypeName == "Fire");
                add.SeverityType = add.SeverityList.Single(s => s.SeverityTypeName == "Major");
                add.TimeOfIncident = TimeSpan.Zero;
            });
            phone.Execute(add.NextCommand);
            Assert.IsType<LocationPage>(phone.Top);
        }
    }
}
