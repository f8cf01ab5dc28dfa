namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// An incoming video or audio call.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableVideoCall
    {
        public const string CallRecieved = "ste.app.callreceived";
        public const string CallId = "ste.app.callid";
        public const string CallAcceptedDeclined = "ste.app.callaccepteddeclined";
        public const string CallStartLocalTime = "ste.app.callstartlocaltime";
        public const string CallType = "ste.app.calltype";
        public const string TimeToAcceptDeclineCall = "ste.app.timetoacceptdeclinecall";
    }
}
