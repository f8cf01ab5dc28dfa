/*
 * String ids for tracking a volume or program change: one action id and two data-set ids.
 */
namespace GalneNix.Models.UserTacking
{
    public struct TrackableVolumeProgramChange
    {
        public const string VolumeProgramChangedId = "ste.app.volumeprogramchange";
        public const string VolumeChangedDataSetId = "ste.app.currentvolume";
        public const string CurrentProgramDataSetId = "ste.app.currentprogram";
    }
}
