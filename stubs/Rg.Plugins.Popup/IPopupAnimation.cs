// Stand-in for the Rg.Plugins.Popup package (not served by the NuGet registry here):
// what every popup animation describes. Nothing runs it here (there is no renderer);
// it only carries the values that the XAML sets.

using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        uint DurationIn { get; }

        uint DurationOut { get; }

        Easing EasingIn { get; }

        Easing EasingOut { get; }
    }
}
