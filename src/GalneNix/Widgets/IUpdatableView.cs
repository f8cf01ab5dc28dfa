namespace GalneNix.Widgets
{
    /// <summary>
    /// Updatable view interface.
    /// </summary>
    public interface IUpdatableView
    {
        /// <summary>
        /// Updates this instance.
        /// </summary>
        void UpdateUI();
    }
}
