// Stand-in for Android's AssetManager (the Android OS cannot run here): opens the files that
// the app ships as assets from the "Assets" folder next to the running program.

using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Asset not found: " + fileName, path);
            }

            return File.OpenRead(path);
        }
    }
}
