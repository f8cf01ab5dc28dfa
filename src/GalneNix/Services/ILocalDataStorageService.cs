namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Persists serializable models to files; T must derive from SerializableBase.
    /// </summary>
    public interface ILocalDataStorageService
    {
        /// <summary>
        /// Writes the model to the file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        Task WriteModelToFileAsync<T>(string fileName, T model) where T : SerializableBase;

        /// <summary>
        /// Reads the model from the file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        Task<T> ReadModelFromFileAsync<T>(string fileName) where T : SerializableBase;

    }
}
