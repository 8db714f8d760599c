/*
 * Reads and writes an entity's notes in the local Entity_Note table through DataService. Each
 * Notes model is converted to the EntityNote row type before it is inserted, updated or deleted.
 */
using System;
using System.Collections.Generic;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Data
{
    public static class NotesData
    {
        public static List<Shared.Models.Notes> GetAllNotes(string entityId)
        {
            // Single quotes in the id are doubled so it stays inside its literal. Rows come back
            // newest first, and a null result becomes an empty list.
            var notes = DataService.ExecuteQuery<Shared.Models.Notes>("SELECT * FROM Entity_Note WHERE entityid = '" + entityId?.Replace("'", "''") + "' ORDER BY timestamp DESC; ");
            return notes ?? new List<Shared.Models.Notes>();
        }

        public static void InsertNote(Eldavel.Mobile.Shared.Models.Notes note)
        {
            DataService.ExecuteInsert((EntityNote)note);
        }

        public static void UpdateNote(Eldavel.Mobile.Shared.Models.Notes note)
        {
            DataService.ExecuteUpdate((EntityNote)note);
        }

        public static void DeleteNote(Eldavel.Mobile.Shared.Models.Notes note)
        {
            DataService.ExecuteDelete((EntityNote)note);
        }

        public static int NotesCount(int EntityID)
        {
            return DataService.ExecuteScalar<int>($"SELECT COUNT(*) AS COUNT FROM Entity_Note WHERE EntityID = '{EntityID}'");
        }
    }
}
