namespace GalneNix.Widgets
{
    /// <summary>
    /// Enumerates the Module types.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,

        /// <summary>
        /// The prefitting
        /// </summary>
        Prefitting = 1
    }
}
