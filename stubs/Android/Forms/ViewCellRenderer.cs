// Stand-in for Xamarin.Forms' Android ViewCell renderer (the Android platform cannot run
// here): the default renderer for cells, with the behaviour of CellRenderer.

namespace Xamarin.Forms.Platform.Android
{
    public class ViewCellRenderer : CellRenderer
    {
    }
}
