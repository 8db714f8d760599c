/*
 * Subclasses WebView with an empty constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace IncidentManager.CustomClasses
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
        }
    }
}
