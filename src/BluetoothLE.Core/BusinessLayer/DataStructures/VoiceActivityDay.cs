namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// One day of the weekly own-voice (communication bar) view.
    /// </summary>
    public class VoiceActivityDay
    {
        public string Date { get; set; }

        public bool IsToday { get; set; }

        public int CommunicationBar { get; set; }

        public bool IsCommunicationBarAvailable { get; set; }
    }
}
