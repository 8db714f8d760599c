// Stand-in for Android's Context (the Android OS cannot run here): gives access to the app's
// bundled assets and to the few system services the app asks for.

using Android.Content.Res;
using Android.Views.InputMethods;

namespace Android.Content
{
    public class Context
    {
        public const string InputMethodService = "input_method";

        static readonly AssetManager s_assets = new AssetManager();

        public AssetManager Assets
        {
            get { return s_assets; }
        }

        public object GetSystemService(string name)
        {
            if (name == InputMethodService)
            {
                return InputMethodManager.Instance;
            }

            return null;
        }
    }
}
