// Stand-in for Android's Application (the Android OS cannot run here): Context is the one
// device context, which is the latest activity once one has been created.

using System.Threading;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static Context s_context;

        public static Context Context
        {
            get
            {
                if (s_context == null)
                {
                    Interlocked.CompareExchange(ref s_context, new Context(), null);
                }

                return s_context;
            }
        }

        internal static void SetCurrentContext(Context context)
        {
            s_context = context;
        }
    }
}
