namespace TeleCare.Hi.Ble.Services.Consts
{
    /// <summary>
    /// Service to handle all Hearing Instrument related informations like Volume, Trim, Signal.
    /// </summary>
    public static class TaltalinHiService
    {
        /// <summary>
        /// This characteristic is used to read the Ear Constant Number.
        /// </summary>
        public const string Ear = "8B8246C8-0F0C-40BB-B422-3770FA72A864";
        /// <summary>
        /// This characteristic is used to read the HI ID Uuid.
        /// </summary>

        public const string HiId = "8B82F55D-0F0C-40BB-B422-3770FA72A864";
        /// <summary>
        /// This characteristic is used to read the HI partner ID.
        /// </summary>
        public const string PartnerHiId = "8B820369-0F0C-40BB-B422-3770FA72A864";

        /// <summary>
        /// This characteristic contains the Uuid required to check the configuration.
        /// </summary>
        public const string ConfigurationCheck = "8B823656-0F0C-40BB-B422-3770FA72A864";

        /// <summary>
        /// This characteristic is used to write the basic control command and receive a echo if <see cref="flags">flag bit [0] = 1</see>. <para> Note * : This characteristic flag must be disabled if it is not used for receiving the echo.</para>
        /// </summary>
        public const string BasicControlCommand = "8B8276E8-0F0C-40BB-B422-3770FA72A864";
        /// <summary>
        /// This characteristic is used to write the OBLE volume levels.
        /// </summary>
        public const string ObleVolume = "8B820C6D-0F0C-40BB-B422-3770FA72A864";

        /// <summary>
        /// This characteristic is used to request the currently active program(s). The response to the request is provided via the indication enabled in <see cref="AdvancedControlCommand"> advanced control command</see>. This characteristic has to be used in combination with the Advanced Control command.
        /// </summary>
        public const string ActiveProgramInfo = "8B8225E0-0F0C-40BB-B422-3770FA72A864";

        /// <summary>
        /// This characteristic is used to write the advanced command & response is get on indication.
        /// </summary>
        public const string AdvancedControlCommand = "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49";

        /// <summary>
        /// This characteristic is used to play Mono Sound.
        /// </summary>
        public const string AudioIndicator = "C8F7EA2F-21B2-45B8-87F8-BD49A13EFF49";
        /// <summary>
        /// This characteristic is used to fetch the HI configuration file.
        /// </summary>
        public const string ConfigurationFile = "C8F76C20-21B2-45B8-87F8-BD49A13EFF49";

        /// <summary>
        /// This characteristic is used to fetch the Fit Better 4 Hearing information.
        /// </summary>
        public const string Fb4HData = "C8F73C59-21B2-45B8-87F8-BD49A13EFF49";


    }
}
