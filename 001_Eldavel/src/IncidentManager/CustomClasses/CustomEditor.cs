/*
 * Subclasses Editor with an empty constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace IncidentManager.CustomClasses
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {
        }
    }
}
