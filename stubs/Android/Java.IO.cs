// Stand-in for Mono.Android's Java.IO.File: a path on the real file system.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        internal File(string path)
        {
            _path = path;
        }

        public File(File parent, string child)
        {
            _path = Path.Combine(parent?._path ?? string.Empty, child);
        }

        public string AbsolutePath => Path.GetFullPath(_path);

        public bool Exists() => System.IO.File.Exists(_path) || Directory.Exists(_path);

        public bool Mkdirs()
        {
            if (Directory.Exists(_path))
            {
                return false;
            }
            // Failure here throws, where Java's mkdirs returns false.
            Directory.CreateDirectory(_path);
            return true;
        }

        public override string ToString() => _path;
    }
}
