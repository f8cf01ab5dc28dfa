namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The spatial configurator was changed.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableSpatialConfiguratorChange
    {
        public const string TrackId = "ste.app.spatialconfiguratorchange";
    }
}
