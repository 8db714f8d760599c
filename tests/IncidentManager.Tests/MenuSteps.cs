using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using IncidentManager.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    /// <summary>
    /// Steps shared by the sync, export, sign-out and platform tests: the side menu, an incident
    /// stored as the incident pages store one, and waits for printed lines.
    /// </summary>
    internal static class MenuSteps
    {
        /// <summary>
        /// Opens the side menu and taps one of its items (Synchronise, Export Database, Sign Out).
        /// </summary>
        public static void FromMenu(this Phone phone, Func<MainMasterDetailPageViewModel, ICommand> item)
        {
            var menu = phone.Get(() => (FlyoutPage)Application.Current.MainPage);
            phone.Do(() => menu.IsPresented = true);
            Assert.Same(menu.Flyout, phone.Top);
            phone.Execute(item((MainMasterDetailPageViewModel)menu.BindingContext));
        }

        /// <summary>
        /// An incident with an employee who signed and a photo with its thumbnail, all files in
        /// the pictures folder. Returns its id and its files (photo, thumbnail, signature).
        /// </summary>
        public static (int Id, string[] Files) AddIncident(this Phone phone, IncidentStatus status)
        {
            return phone.Get(() =>
            {
                var incident = new IncidentReporting
                {
                    IncidentTypeID = 1,
                    SeverityTypeID = 1,
                    IncidentDate = "01/12/2026",
                    IncidentTime = "09:30",
                    IncidentStatusID = (int)status,
                    IncidentDesc = "Slipped on a wet floor"
                };
                IMUtil.UpdateIncident(incident);
                int id = incident.IncidentId;
                var files = new[] { $"photo{id}.jpg", $"photo{id}_thumb.jpg", $"sign{id}.jpg" };
                foreach (var file in files)
                {
                    File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, file), new byte[] { 0xFF, 0xD8, 0xFF, (byte)id });
                }
                IMUtil.SaveMappedPersons(id, new[] { 1 }, new[] { new Person { PersonID = 2001, PersonTypeID = 1, FullName = "Oliver Grant", SignName = files[2] } });
                Assert.True(PhotoData.InsertPhoto(new EntityPhoto { EntityID = id, ImageFileName = files[0], ImageExtension = "jpg", Timestamp = "2026-12-01 09:35:00" }));
                return (id, files);
            });
        }

        public static bool HasPrinted(this Phone phone, string line)
        {
            return phone.Get(() => phone.Printed.Contains(line));
        }

        /// <summary>
        /// For work the app starts without awaiting it (it leaves the main thread idle while it
        /// runs): settles the app until the condition holds.
        /// </summary>
        public static void SettleUntil(this Phone phone, Func<bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!phone.Get(condition))
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), what);
                phone.Settle();
            }
        }
    }
}
