/*
 * Turns Bluetooth LE connection state changes into an app mode. Disconnect-like states switch to
 * acoustic mode, and every other state switches to online mode. Each switch updates three places
 * in this order: the device access flag, the foundation configuration's AppMode (Default for
 * acoustic, Online otherwise), and the callback handler's fallback notification. Some states
 * switch only on certain platforms, so the same event can leave the mode unchanged.
 */
using BluetoothLE.Core.BusinessLayer.Communication;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.ApplicationLayer.BluetoothLE;
using MyHearing.Core;

namespace GalneNix
{
    public class BleConnectionCallback : IBleConnectionCallback
    {
        private IDeviceAccess _deviceAccess;
        private IBleConnectionCallbackHandler _bleConnectionCallbackHandler;

        public BleConnectionCallback()
        {
            // Both collaborators are resolved once from the shared container when this object is
            // constructed, so the container must already be built before this callback is created.
            _deviceAccess = Autofac.ResolutionExtensions.Resolve<IDeviceAccess>(AppContainer.Container);
            _bleConnectionCallbackHandler = _bleConnectionCallbackHandler = Autofac.ResolutionExtensions.Resolve<IBleConnectionCallbackHandler>(AppContainer.Container);
        }

        /// <summary>
        /// Online mode is entered for every state not listed here (connected), so a new enum value
        /// defaults to online mode.
        /// </summary>
        public void ConnectionChanged(EnumBleConnectionState connectionState)
        {
            switch (connectionState)
            {
                // On Android a timeout leaves the current mode unchanged, and elsewhere it
                // switches to acoustic mode.
                case EnumBleConnectionState.Timeout:
                    if (AppData.ApplicationPlatform != EnumPlatform.Android)
                    {
                        HandleConnectionStateChange(true);
                    }
                    break;

                case EnumBleConnectionState.NotConnected:
                case EnumBleConnectionState.Disconnected:
                    HandleConnectionStateChange(true);
                    break;

                // Disconnecting switches to acoustic mode on every platform except iOS, where this
                // state changes nothing.
                case EnumBleConnectionState.Disconnecting:
                    if (AppData.ApplicationPlatform != EnumPlatform.iOS)
                    {
                        HandleConnectionStateChange(true);
                    }
                    break;

                // Turning Bluetooth off forces acoustic mode except on Android, where the current
                // mode is kept.
                case EnumBleConnectionState.BluetoothDisabled:
                    if (AppData.ApplicationPlatform != EnumPlatform.Android)
                    {
                        HandleConnectionStateChange(true);
                    }
                    break;

                default:
                    HandleConnectionStateChange(false);
                    break;
            }
        }

        private void HandleConnectionStateChange(bool isAcousticMode)
        {
            _deviceAccess.IsAcousticMode = isAcousticMode;
            EnumAppMode appMode = isAcousticMode == true ? EnumAppMode.Default : EnumAppMode.Online;
            SetTheAppMode(appMode);
            _bleConnectionCallbackHandler.FallBackInfoRecieved(isAcousticMode);
        }

        private void SetTheAppMode(EnumAppMode appMode)
        {
            // The configuration manager is resolved again on every call instead of being held in a
            // field.
            var foundationConfigurationManager = Autofac.ResolutionExtensions.Resolve<IFoundationConfigurationManager>(AppContainer.Container);
            foundationConfigurationManager.AppMode = appMode;
        }
    }
}
