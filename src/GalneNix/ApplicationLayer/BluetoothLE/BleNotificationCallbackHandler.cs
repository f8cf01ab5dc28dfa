/*
 * Receives decoded notifications from the BLE layer, copies the active program's user control
 * settings into the local value store, and then raises events for subscribers. Active program and
 * bonded-device notices each become an event, and the store is written only on the active program
 * path. The local value store comes in through the constructor, while the program manager is
 * resolved from AppContainer on each update.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.Logging;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Services;
using static GalneNix.Constants;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
    public class BleNotificationCallbackHandler : IBleNotificationCallbackHandler
    {
	    #region Fields

		/// <summary>
		/// Maps spatial directions to the strings stored under the spatial configurator direction
		/// key; states not in this map, Inactive included, lead to null being stored.
		/// </summary>
		private static readonly Dictionary<EnumSpatialConfigStatus, string> SpatialCommandsMapping = new Dictionary<EnumSpatialConfigStatus, string>
		{
			{ EnumSpatialConfigStatus.Front, "FRONT" },
			{ EnumSpatialConfigStatus.Back, "BACK" },
			{ EnumSpatialConfigStatus.Right, "RIGHT" },
			{ EnumSpatialConfigStatus.Left, "LEFT" }
		};

		private readonly ILocalValueStoreService _localValueStoreService;

		#endregion

		#region Constructor(s)

		public BleNotificationCallbackHandler(ILocalValueStoreService localValueStoreService)
		{
			_localValueStoreService = localValueStoreService;
		}

		#endregion

		#region Events

		public event EventHandler<ActiveProgramInfo> ActiveProgramInfoUpdate;
        public event EventHandler<bool> BondedDeviceInfoUpdated;
        public event EventHandler<int> ObleVolumeInfoUpdated;
		#endregion

		#region Public Methods

		public void ActiveProgramInfoReceived(ActiveProgramInfo activeProgramInfo)
        {
            // With no subscribers the method returns before UpdateLocalStorage runs, so the local
            // store is not updated either.
            if (ActiveProgramInfoUpdate == null) return;
			

			// Storage is written before the event fires, so subscribers that read the store see
			// the new values; failures are caught inside, so the event still fires.
			UpdateLocalStorage(activeProgramInfo);
			ActiveProgramInfoUpdate(this, activeProgramInfo);
        }

        public void BondedDeviceInfoRecieved()
        {
            if (BondedDeviceInfoUpdated == null)return;

            // Always raises with true, since this notice carries no payload.
            BondedDeviceInfoUpdated(this,true);
        }

        #endregion

		#region Private Methods

		private void UpdateLocalStorage(ActiveProgramInfo activeProgramInfo)
	    {
			try
			{
				// The current program number is looked up through IProgramManager; when the lookup
				// returns null, the stored program name keeps its previous value.
				Program program = AppContainer.Container.Resolve<IProgramManager>().GetProgram(activeProgramInfo.UserControl.CurrentProgram);
				if (program != null)
				{
					_localValueStoreService.StoreStringValue(LocalValueKey.DeviceProgramSelected, program.Name);
				}

				_localValueStoreService.StoreIntValue(LocalValueKey.DeviceVolumeValue, activeProgramInfo.UserControl.CurrentVcPosition);
				_localValueStoreService.StoreIntValue(LocalValueKey.DeviceBalanceValue, activeProgramInfo.UserControl.SoundBalance);
				_localValueStoreService.StoreIntValue(LocalValueKey.DeviceTinnitusValue, activeProgramInfo.UserControl.TinnitusVc);
				_localValueStoreService.StoreBoolValue(LocalValueKey.DeviceMuteState, activeProgramInfo.UserControl.ReceiverMuted);
				_localValueStoreService.StoreBoolValue(LocalValueKey.DeviceNeleState, activeProgramInfo.UserControl.Nele);

				// A value of -1 means no spatial data, so the stored direction and zoom are left
				// as they were.
				if (-1 != activeProgramInfo.UserControl.Slnf) {
					EnumSpatialConfigStatus spatialConfigStatus = (EnumSpatialConfigStatus) activeProgramInfo.UserControl.Slnf;
					string spatialConfigDirection = null;
					if (spatialConfigStatus != EnumSpatialConfigStatus.Inactive) {
						SpatialCommandsMapping.TryGetValue(spatialConfigStatus, out spatialConfigDirection);
					}
					// Passes null for Inactive or any state without a mapping instead of skipping
					// the store call.
					_localValueStoreService.StoreStringValue(LocalValueKey.DeviceSpatialConfiguratorDirection, spatialConfigDirection);

					// Zoom is stored only when the direction is Front and IntelliZoom is not -1;
					// for example, Front with IntelliZoom 2 stores 2, while Back leaves the stored
					// zoom untouched.
					if (EnumSpatialConfigStatus.Front == spatialConfigStatus &&
					    -1 != activeProgramInfo.UserControl.IntelliZoom) {
						_localValueStoreService.StoreIntValue(
							LocalValueKey.DeviceSpatialConfiguratorZoom, activeProgramInfo.UserControl.IntelliZoom);
					}
				}

			}
			catch (Exception aException)
			{
				// Values stored before the exception stay stored, so a failure can leave the local
				// state partly updated.
				Log.Message("Exception : " + aException);
			}

		}

        public void ObleVolumeNotificationRecieved()
        {
            
		}

		#endregion
	}
}
