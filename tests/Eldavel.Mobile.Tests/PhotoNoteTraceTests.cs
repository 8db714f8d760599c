/*
 * Exercises the local photo, note and trace stores through their static data classes and direct
 * SQL. The tests check that inserting the same file again for an entity updates the existing row.
 * They also check that counting photos removes rows whose file is missing from
 * AppSettings.PicturesPath, that notes come back newest first, and what Action text TaskTrace
 * stores.
 */
using System.IO;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    public class PhotoNoteTraceTests : TestDatabase
    {
        [Fact]
        public void InsertingTheSameFileAgainOrUpdatingAPhotoUpdatesItsRow()
        {
            Assert.True(PhotoData.InsertPhoto(new EntityPhoto { EntityID = 7, TaskID = 1, ImageFileName = "a.jpg", Timestamp = "1" }));
            // This uses the same entity and file name as the row above, so TaskID 1 and Timestamp
            // "1" become 2 and "2" and no second row is added.
            Assert.True(PhotoData.InsertPhoto(new EntityPhoto { EntityID = 7, TaskID = 2, ImageFileName = "a.jpg", Timestamp = "2" }));

            var photo = Assert.Single(PhotoData.GetAllPhotosByEntityId("7"));
            Assert.Equal(2, photo.TaskID);
            Assert.Equal("2", photo.Timestamp);

            photo.Timestamp = "3";
            Assert.True(PhotoData.UpdatePhoto(photo));
            var updated = Assert.Single(PhotoData.GetAllPhotosByEntityId("7"));
            Assert.Equal(("3", 2), (updated.Timestamp, updated.TaskID));
        }

        [Fact]
        public void PhotoCountDropsRowsWhoseFileIsGoneAndDeleteById()
        {
            PhotoData.InsertPhoto(new EntityPhoto { EntityID = 7, ImageFileName = "here.jpg" });
            PhotoData.InsertPhoto(new EntityPhoto { EntityID = 7, ImageFileName = "gone.jpg" });
            File.WriteAllText(Path.Combine(AppSettings.PicturesPath, "here.jpg"), "x");

            // Only here.jpg exists on disk, so the count is 1 and the gone.jpg row is deleted,
            // which leaves the single row read next.
            Assert.Equal(1, PhotoData.PhotoCount("7"));
            var photo = Assert.Single(PhotoData.GetAllPhotosByEntityId("7"));

            Assert.True(PhotoData.DeletePhotoById(photo.PhotoID));
            // With no rows left, the lookup gives null rather than an empty list. A second delete
            // of the same id returns false.
            Assert.Null(PhotoData.GetAllPhotosByEntityId("7"));
            Assert.False(PhotoData.DeletePhotoById(photo.PhotoID));
        }

        [Fact]
        public void NotesAreAddedChangedCountedAndDeleted()
        {
            NotesData.InsertNote(new Notes { EntityID = 3, TaskID = 1, Note = "first", Timestamp = "1" });
            NotesData.InsertNote(new Notes { EntityID = 3, TaskID = 1, Note = "second", Timestamp = "2" });
            Assert.Equal(2, NotesData.NotesCount(3));

            // GetAllNotes lists the newest note first: index 0 is "second", and index 1, deleted
            // below, is "first".
            var newest = NotesData.GetAllNotes("3")[0];
            Assert.Equal("second", newest.Note);
            newest.Note = "changed";
            NotesData.UpdateNote(newest);
            NotesData.DeleteNote(NotesData.GetAllNotes("3")[1]);

            Assert.Equal("changed", Assert.Single(NotesData.GetAllNotes("3")).Note);
            // An entity with no notes gives an empty result here, not null as for photos.
            Assert.Empty(NotesData.GetAllNotes("4"));
        }

        [Fact]
        public void TraceStoresTheActionWithTheFileName()
        {
            TaskTrace.InsertTrace(5, TaskTrace.EnumDBAction.Delete, "o'k.jpg");
            TaskTrace.InsertTrace(5, TaskTrace.EnumDBAction.Complete);

            // The apostrophe in the file name is stored unchanged. Ordering by TaskTraceID picks
            // the first and the last rows written for task 5.
            Assert.Equal("Delete_o'k.jpg)", DataService.ExecuteScalar<string>("SELECT Action FROM TaskTrace WHERE TaskID = 5 ORDER BY TaskTraceID LIMIT 1"));
            Assert.Equal("Complete", DataService.ExecuteScalar<string>("SELECT Action FROM TaskTrace WHERE TaskID = 5 ORDER BY TaskTraceID DESC LIMIT 1"));
        }
    }
}
