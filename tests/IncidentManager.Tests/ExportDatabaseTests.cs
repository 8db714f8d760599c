/*
 * Checks the side menu's Export Database command end to end. It stores an incident with a photo, a
 * thumbnail and a signature, starts the export, and waits for the toast because the export is not
 * awaited. It then opens both archives in the backup folder and compares the database row and the
 * picture files with what was stored. Last, it points the backup path at a place that cannot
 * become a folder and expects a failure toast.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using SQLite;
using Xunit;

namespace IncidentManager.Tests
{
    [Collection(PhoneCollection.Name)]
    public class ExportDatabaseTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public ExportDatabaseTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ExportDatabaseZipsTheDatabaseAndThePicturesIntoTheBackupFolder()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var incident = phone.AddIncident(IncidentStatus.InProgress);
                var backup = AppSettings.DBBackupPath;
                // The backup path must lie under the phone's own folder, so the archives written
                // here stay inside the test's files.
                Assert.StartsWith(phone.Folder, backup);

                // The menu starts the export without awaiting it: the toast says when it is done.
                phone.FromMenu(m => m.ExportDbCommand);
                phone.SettleUntil(() => phone.Printed.Contains("[toast] Database exported to " + backup), "the export did not finish");
                Assert.IsType<IncidentManager.Views.ReportsPage>(phone.Top);

                var copy = Path.Combine(phone.Folder, "exported.db3");
                using (var zip = ZipFile.OpenRead(Path.Combine(backup, AppSettings.BackUpFileName)))
                {
                    // The database archive must hold exactly one entry, which is extracted so
                    // SQLite can open the copy.
                    Assert.Equal("IncidentManager.db3", Assert.Single(zip.Entries).FullName);
                    zip.Entries[0].ExtractToFile(copy);
                }
                using (var db = new SQLiteConnection(copy))
                {
                    Assert.Equal(incident.Id, db.ExecuteScalar<int>("SELECT IncidentID FROM Incident"));
                }
                using (var zip = ZipFile.OpenRead(Path.Combine(backup, AppSettings.BackUpPicFileName)))
                {
                    Assert.Equal(incident.Files.OrderBy(f => f), zip.Entries.Select(e => e.FullName).OrderBy(f => f));
                    // Each seeded file is four bytes, so reading up to 100 returns the whole entry
                    // to compare with the file on disk.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(AppSettings.PicturesPath, incident.Files[0])),
                        new BinaryReader(zip.GetEntry(incident.Files[0]).Open()).ReadBytes(100));
                }

                // A backup folder that cannot be made (a file is in the way) ends in a toast.
                phone.Do(() => AppSettings.DBBackupPath = Path.Combine(AppSettings.DbPath, "backup"));
                phone.FromMenu(m => m.ExportDbCommand);
                phone.SettleUntil(() => phone.Printed.Contains("[toast] Database could not be exported"), "the failed export did not say so");
            }
        }
    }
}
