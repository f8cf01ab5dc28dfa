namespace TeleCare.Hi.Types
{
	public enum EnumBleConnectionState
    {
        /// <summary>
        /// Default value, meaning no state has been reported yet.
        /// </summary>
        None,
        RfModeConnected,
        RfModeDisconnected,
        /// <summary>
        /// Instruments fall back to acoustic mode rather than RF.
        /// </summary>
        AcousticModeFallback,
        BluetoothTurnedOff,
        BluetoothTurnedOn
    }
}
