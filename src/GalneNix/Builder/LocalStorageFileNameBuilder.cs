/*
 * Produces a LocalStorageFileName from either a complete file name or a path. When
 * WithCompleteFileName has set a non-null name, Build uses LocalStorageFileName.FromFileName and
 * ignores any path. Otherwise it passes the path, possibly null, to the constructor.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class LocalStorageFileNameBuilder
    {
        private string _path;
        private string _fileName;

        public LocalStorageFileName Build()
        {
            if (_fileName == null)
            { 
                return new LocalStorageFileName(_path);
            }

            return LocalStorageFileName.FromFileName(_fileName);
        }

        public LocalStorageFileNameBuilder WithPath(string path)
        {
            _path = path;
            return this;
        }

        public LocalStorageFileNameBuilder WithCompleteFileName(string fileName)
        {
            _fileName = fileName;
            return this;
        }
    }
}
