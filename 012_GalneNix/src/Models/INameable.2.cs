namespace GalneNix.Models
{
    public interface INameable
    {
        string Name { get; set; }

        /// <summary>
        /// Renaming goes through this method rather than the Name setter alone.
        /// </summary>
        void UpdateName(string updatedName);
    }
}
