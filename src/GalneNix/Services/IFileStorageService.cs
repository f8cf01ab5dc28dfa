namespace GalneNix.Services
{
    /// <summary>
    /// IFileStorageService contract.
    /// </summary>
    public interface IFileStorageService
    {
        /// <summary>
        /// Store plain text to the file.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="text">
        /// The text data.
        /// </param>
        void StoreText(string fileName, string text);

        /// <summary>
        /// Read content from the file and return string.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// Content of the file or null if nothing is stored.
        /// </returns>
        string ReadText(string fileName);
    }
}
