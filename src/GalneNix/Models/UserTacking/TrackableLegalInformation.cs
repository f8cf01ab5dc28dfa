namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The legal information was opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableLegalInformation
    {
        public const string LegalInformationId = "ste.app.legalinformation";
    }
}
