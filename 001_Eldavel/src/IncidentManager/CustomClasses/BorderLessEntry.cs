/*
 * Subclasses Entry with an empty constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace IncidentManager.CustomClasses
{
    public class BorderLessEntry : Entry
    {
        public BorderLessEntry()
        {
        }
    }
}
