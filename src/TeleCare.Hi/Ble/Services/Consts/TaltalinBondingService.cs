namespace TeleCare.Hi.Ble.Services.Consts
{
    /// <summary>
    /// Service with which the Smartphone can match a HI to the smartphone to form an authorized pairing connection
    /// </summary>
    public static class TaltalinBondingService
    {

        /// <summary>
        /// This characteristic is used to request the pairing operation. The smartphone writes access command on this characteristic after doing the discovery of the device.
        /// </summary>
        public const string BondedDeviceInfoAccessCommand = "6EFAB52E-3002-4764-9430-016CEF4DFC87";

        /// <summary>
        /// This characteristic is used to receive the outcome of the pairing request writes if no connections are made. This characteristic provides information on the discovered Device and status for the bonding request, bonding cancel request.
        /// </summary>
        public const string BondedDeviceInfo = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";

        /// <summary>
        /// This characteristic contains the pairing status of the request
        /// </summary>
        public const string PairingState = "EBEE6F69-70B6-4BB9-B13B-9BA84953C233";

        /// <summary>
        /// This characteristic contains the device type of the discovered device.
        /// </summary>
        public const string DeviceTypeInput = "62DCC92F-59C2-4228-9A11-C85F18773530";
    }
  
}
