namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The user guide was opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableEnteredUserGuide
    {
        public const string EnteredUserGuideId = "ste.app.entereduserguide";
    }
}
