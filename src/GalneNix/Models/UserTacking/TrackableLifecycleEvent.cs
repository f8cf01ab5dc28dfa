namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// Context data sent with the life-cycle data of the app.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableLifecycleEvent
    {
        public const string VisitorIdentifierDataSetId = "ste.app.visitoridentifier";
        public const string VisitorIdConstant = "galnenix";
        public const string CurrentLanguageDataSetId = "ste.app.currentlanguage";
    }
}
