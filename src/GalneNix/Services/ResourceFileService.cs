/*
 * Reads an embedded resource, as text, from the assembly that defines this service's runtime type.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public class ResourceFileService : IResourceFileService
    {
        private readonly Assembly _containingAssembly;

        public ResourceFileService()
        {
            TypeInfo typeInfo = GetType().GetTypeInfo();
            // In phone library get the assembly where this type is defined
            _containingAssembly = typeInfo.Assembly;
        }

        /// <summary>
        /// Needs the full manifest resource name. An unknown name gives a null stream, which the
        /// StreamReader constructor rejects with ArgumentNullException. The text is read as UTF-8
        /// unless a byte order mark indicates another encoding.
        /// </summary>
        public async Task<string> ReadToEndAsync(string pathToResource)
        {
            Stream resourceStream = _containingAssembly.GetManifestResourceStream(pathToResource);
            var fileReader = new StreamReader(resourceStream);
            var resourceText = await fileReader.ReadToEndAsync();

            resourceStream.Dispose();
            fileReader.Dispose();

            return resourceText;
        }
    }
}
