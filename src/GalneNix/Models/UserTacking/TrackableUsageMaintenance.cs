namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The usage and handling lessons were opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableUsageMaintenance
    {
        public const string EnteredViewId = "ste.app.usagemaintenance";
    }
}
