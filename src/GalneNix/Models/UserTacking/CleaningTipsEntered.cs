namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The cleaning tips were opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct CleaningTipsEntered
    {
        public const string EnteredId = "ste.app.enteredcleaningtips";
    }
}
