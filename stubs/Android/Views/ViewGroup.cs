// Stand-in for Android's ViewGroup (the Android OS cannot run here): a view that holds
// others; nothing is laid out.

namespace Android.Views
{
    public class ViewGroup : View
    {
    }
}
