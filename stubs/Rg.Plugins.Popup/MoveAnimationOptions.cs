// Stand-in for the Rg.Plugins.Popup package (not served by the NuGet registry here):
// the directions a popup animation can move in or out from.

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
