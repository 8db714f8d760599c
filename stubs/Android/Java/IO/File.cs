// Stand-in for Java's File (the Android OS cannot run here): only a path.

namespace Java.IO
{
    public class File
    {
        readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public string AbsolutePath
        {
            get { return System.IO.Path.GetFullPath(_path); }
        }
    }
}
