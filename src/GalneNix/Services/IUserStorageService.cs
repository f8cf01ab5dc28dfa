namespace GalneNix.Services
{
    /// <summary>
    /// The user storage service.
    /// </summary>
    public interface IUserStorageService
    {
        /// <summary>
        /// Whether the user is connected to a hearing care professional.
        /// </summary>
        bool IsConnectedToHCP { get; set; }
    }
}
