namespace GalneNix.Widgets
{
    /// <summary>
    /// Tab provider interface.
    /// </summary>
    public interface ITabProvider
    {
        /// <summary>
        /// Gets or sets the image source of the tab image provider.
        /// </summary>
        string ImageSource { get; set; }
    }
}
