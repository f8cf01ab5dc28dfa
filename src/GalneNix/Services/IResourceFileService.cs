using System.Threading.Tasks;

namespace GalneNix.Services
{
    /// <summary>
    /// Reads resources from text files in specific directories.
    /// </summary>
    public interface IResourceFileService
    {
        /// <summary>
        /// Reads the specified file in the identified directrory.
        /// </summary>
        /// <param name="pathToResource">Path to the resource to read</param>
        /// <returns>Content of the file as a string</returns>
        Task<string> ReadToEndAsync(string pathToResource);
    }
}
