/*
 * Gives each test its own temporary folder, holding a SQLite database built from Schema.sql and a
 * Pictures folder, and points AppSettings at them. Parallel test runs are turned off for the whole
 * assembly because every test overwrites the same static AppSettings.
 */
using System;
using System.IO;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eldavel.Mobile.Tests
{
    /// <summary>
    /// A fresh database made from Schema.sql and a pictures folder, in a folder of their own,
    /// set into AppSettings for each test.
    /// </summary>
    public abstract class TestDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's folder apart from the others.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "eldavel-tests", Guid.NewGuid().ToString("N"));

        protected TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            var dbPath = Path.Combine(Folder, "test.db3");
            AppSettings.Initialize(new AppConfig { DbName = "test.db3", DbPath = dbPath, PictureDirectoryName = "Pictures" });
            AppSettings.PicturesPath = Path.Combine(Folder, "Pictures");
            Directory.CreateDirectory(AppSettings.PicturesPath);
            using (var connection = new SQLiteConnection(dbPath))
            {
                // sqlite3_exec runs every statement in the script in one call.
                SQLitePCL.raw.sqlite3_exec(connection.Handle, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
            }
        }

        public void Dispose()
        {
            // Removes the database and pictures once the test ends.
            Directory.Delete(Folder, true);
        }
    }
}
