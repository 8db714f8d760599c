/*
 * Tells whether a note save creates (0) or alters (1).
 */
namespace Eldavel.Mobile.Shared.Models
{
    public enum EnumNotesSaveType
    {
        Create = 0,
        Alter = 1
    }
}
