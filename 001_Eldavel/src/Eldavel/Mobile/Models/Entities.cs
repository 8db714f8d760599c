using SQLite;

namespace Eldavel.Mobile.Models
{
    [Table("Entity_Note")]
    public class EntityNote
    {
        [PrimaryKey, AutoIncrement]
        public int NoteID { get; set; }
        public int EntityID { get; set; }
        public int TaskID { get; set; }
        public string Note { get; set; }
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// A stored photo of an entity (an asset, a building or an incident); the file lies under
    /// AppSettings.PicturesPath.
    /// </summary>
    [Table("Entity_Photo")]
    public class EntityPhoto
    {
        [PrimaryKey, AutoIncrement]
        public int PhotoID { get; set; }
        public int EntityID { get; set; }
        public int TaskID { get; set; }
        public string ImageFileName { get; set; }
        public string ImageExtension { get; set; }
        public string Timestamp { get; set; }
    }

    public class TaskTable
    {
        public int TaskID { get; set; }
    }

    /// <summary>
    /// One integer column read as PropInt.
    /// </summary>
    public class IntCast
    {
        public int PropInt { get; set; }
    }
}
