namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// An appointment preparation (prefitting) module was opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableAppointmentPreparationModuleClicked
    {
        public const string TrackPrefittingStartedActionId = "ste.app.prefittingstarted";
        public const string CustomerIdDataSetId = "ste.app.customerid";
    }
}
