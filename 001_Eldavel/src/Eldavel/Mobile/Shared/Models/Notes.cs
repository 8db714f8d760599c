namespace Eldavel.Mobile.Shared.Models
{
    /// <summary>
    /// A note as the screens see it; stored as an EntityNote row.
    /// </summary>
    public class Notes
    {
        public int NoteID { get; set; }
        public int EntityID { get; set; }
        public int TaskID { get; set; }
        public string Note { get; set; }
        public string Timestamp { get; set; }

        public static explicit operator Eldavel.Mobile.Models.EntityNote(Notes note)
        {
            return new Eldavel.Mobile.Models.EntityNote
            {
                NoteID = note.NoteID,
                EntityID = note.EntityID,
                TaskID = note.TaskID,
                Note = note.Note,
                Timestamp = note.Timestamp
            };
        }
    }
}
