/*
 * Holds seven named VoiceActivityDay properties rather than a list, so each weekday is reached by
 * name; FromDate and ToDate are date strings.
 */
namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// A Monday-to-Sunday week of own-voice (communication bar) days.
    /// </summary>
    public class VoiceActivityWeek
    {
        public string FromDate { get; set; }

        public string ToDate { get; set; }

        public bool IsCurrentWeek { get; set; }

        /// <summary>
        /// A plain flag set alongside the days; nothing in this class derives it from them.
        /// </summary>
        public bool IsAnyVoiceActivityAvailable { get; set; }

        public VoiceActivityDay Monday { get; set; }

        public VoiceActivityDay Tuesday { get; set; }

        public VoiceActivityDay Wednesday { get; set; }

        public VoiceActivityDay Thursday { get; set; }

        public VoiceActivityDay Friday { get; set; }

        public VoiceActivityDay Saturday { get; set; }

        public VoiceActivityDay Sunday { get; set; }
    }
}
