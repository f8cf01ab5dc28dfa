namespace BluetoothLE.Core.BusinessLayer.Communication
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
        BluetoothTurnedOn,
        LeftHiDisconnected,
        RightHiDisconnected,
        Connecting,
        Timeout,
        Disconnecting,
        // The app's own names for the states the stack raises: connected over Bluetooth LE, or back to acoustic.
        Connected = RfModeConnected,
        Paired = RfModeConnected,
        OnHiReConnected = RfModeConnected,
        Disconnected = RfModeDisconnected,
        NotConnected = AcousticModeFallback,
        NotPaired = AcousticModeFallback,
        Failed = AcousticModeFallback,
        ConnectionFailed = AcousticModeFallback,
        OnHiReConnectionFailed = AcousticModeFallback,
        FirmwareUpdatReconnectionFailed = AcousticModeFallback,
        BluetoothDisabled = BluetoothTurnedOff
    }
}
