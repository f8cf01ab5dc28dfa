namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;
    
    /// <summary>
    /// Store and request locally store Interactions data.
    /// </summary>
    public interface IInteractionLocalDataService
    {
        /// <summary>
        /// Gets Interactions object.
        /// </summary>
        Interactions DataItem { get; }

        /// <summary>
        /// Initialize local storage.
        /// </summary>
        /// <returns>
        /// Task
        /// </returns>
        Task Initialize();

        /// <summary>
        /// Stores Interactions to the local storage.
        /// </summary>
        /// <param name="interactions">
        /// The Interactions data item.
        /// </param>
        /// <returns>
        /// Task
        /// </returns>
        Task StoreDataItemAsync(Interactions interactions);
    }
}
