/*
 * Names the red, amber, green and blue status ratings.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public enum RAG
    {
        Red,
        Amber,
        Green,
        Blue
    }
}
