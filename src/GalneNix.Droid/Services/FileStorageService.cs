using System.IO;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Text files in the app's private files folder (the Personal folder, where the databases and the log lie too).
    /// </summary>
    public class FileStorageService : IFileStorageService
    {
        public void StoreText(string fileName, string text)
        {
            var path = PathOf(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text ?? string.Empty);
        }

        public string ReadText(string fileName)
        {
            var path = PathOf(fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }
    }
}
