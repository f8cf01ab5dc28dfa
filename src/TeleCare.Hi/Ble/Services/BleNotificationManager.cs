/*
 * Tracks which BLE notification characteristics are subscribed for a pair of hearing devices and
 * forwards incoming data to a callback only for those. RegisterNotifications and
 * UnRegisterNotifications walk a UUID list, which defaults to five known UUIDs, and act only on
 * the active-program-info and FB4H UUIDs. For each, they call the left and then the right device
 * of the pair that the locator currently returns. The _registeredUuids list is shared state:
 * registering adds a UUID, unregistering removes it, and NotifyUi checks it before forwarding.
 */
namespace TeleCare.Hi.Ble.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telravio.Core.Logging;
    using Telravio.Core.MVVM;
    using Telravio.Platform.BluetoothLE.Generic;
    using TeleCare.Hi.Models;
    using TeleCare.Hi.Services;

    public class BleNotificationManager : IBleNotificationManager
    {
        private const string LogTag = "BleNotificationManager";

        /// <summary>
        /// These are compared with == (ordinal, case-sensitive), so a caller's UUID must match this
        /// exact uppercase text to be handled.
        /// </summary>
        private const string ActiveProgramInfoNotifUuid = "8B8225E0-0F0C-40BB-B422-3770FA72A864";
        private const string BatteryLevelNotifUuid = "00002A19-0000-1000-8000-00805F9B34FB";
        private const string HiPresenceNotifUuid = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";
        private const string InteractionDetectPresetInfoNotifUuid = "8B820C6D-0F0C-40BB-B422-3770FA72A864";
        private const string Fb4hDataNotifUuid = "C8F73C59-21B2-45B8-87F8-BD49A13EFF49";

        private readonly IBleNotificationCallback _bleNotificationCallback;
        private readonly IDataFetchingService _dataFetchingService;
        /// <summary>
        /// Only the active-program-info and FB4H UUIDs are ever added, and each add is guarded by
        /// Contains, so the list holds at most those two, each once.
        /// </summary>
        private readonly IList<string> _registeredUuids;
        /// <summary>
        /// Not readonly because ResolveContainerObjects fills it on demand rather than the
        /// constructor.
        /// </summary>
        private IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly ILocator _locator;

        /// <summary>
        /// Handles the management of notifications.
        /// </summary>
        /// <param name="bleNotificationCallback">Used to notify the VM</param>
        /// <param name="dataFetchingService">Used to register notifications at the Ble Lib</param>
        public BleNotificationManager(IBleNotificationCallback bleNotificationCallback, IDataFetchingService dataFetchingService, ILocator locator)
        {
            _locator = locator;
            _bleNotificationCallback = bleNotificationCallback;
            _dataFetchingService = dataFetchingService;
            _registeredUuids = new List<string>();
        }

        /// <summary>
        /// Get all UUIDs for which the BleNotificationManager registers 
        /// </summary>
        /// <returns>True if registration successfull</returns>
        public async Task<bool> RegisterNotifications(IList<string> notificationUuids = null)
        {
            try
            {
                // Must run before the loop, because the active-program branch dereferences
                // _activeProgramInfoManager.
                ResolveContainerObjects();

                if (notificationUuids == null)
                {
                    // The default list also holds the battery, presence and interaction-detect
                    // UUIDs, but the loop has no branch for them, so they are passed over and
                    // never recorded.
                    notificationUuids = GetNotificationUuidList();
                }
                // A UUID repeated in the list is acted on once, because the Contains check skips
                // it on the second pass.
                foreach (var uuid in notificationUuids)
                {
                    //ACTIVE PROGRAM INFO NOTIFICATIONS
                    if (uuid == ActiveProgramInfoNotifUuid)
                    {
                        if (_registeredUuids.Contains(ActiveProgramInfoNotifUuid) == false)
                        {
                            PairedHis pairedHis = GetPairedHis();
                            // Left is subscribed before right; if the left call throws, the right
                            // device is not subscribed by this attempt.
                            await _activeProgramInfoManager.RegisterActiveProgramInfo(pairedHis.LeftHi);
                            await _activeProgramInfoManager.RegisterActiveProgramInfo(pairedHis.RightHi);
                            // Recorded after the device calls, so if a call throws a later attempt
                            // tries again.
                            _registeredUuids.Add(uuid);
                        }
                    }

                    //FB4H DATA NOTIFICATIONS
                    if (uuid == Fb4hDataNotifUuid)
                    {
                        if (_registeredUuids.Contains(Fb4hDataNotifUuid) == false)
                        {
                            // GetPairedHis is called inside each branch, so each branch uses the
                            // pairing manager's pair as it is at that moment.
                            PairedHis pairedHis = GetPairedHis();
                            await _dataFetchingService.RegisterFb4HNotification(pairedHis.LeftHi);
                            await _dataFetchingService.RegisterFb4HNotification(pairedHis.RightHi);
                            // The same order holds as for active program info: the UUID is
                            // recorded only after both awaits return, so an exception leaves it
                            // unrecorded and open to retry.
                            _registeredUuids.Add(uuid);
                        }
                    }
                }

                // Returns true whenever no exception escapes, even when no listed UUID matched.
                // Failures reach the caller as rethrown exceptions, never as false.
                return true;
            }
            catch (System.Exception exception)
            {
                Log.Message("Exception occured in RegisterNotifications()\n" + exception.Message + "\n" + exception.StackTrace);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        private PairedHis GetPairedHis()
        {
            // The pairing manager is resolved on every call rather than cached.
            IBlePairingManager blePairingManager = _locator.Resolve<IBlePairingManager>();
            PairedHis pairedHis = blePairingManager.PairedHis;
            return pairedHis;
        }

        /// <summary>
        /// Runs synchronously and mirrors RegisterNotifications, with the same null default and the
        /// same two handled UUIDs.
        /// </summary>
        public bool UnRegisterNotifications(IList<string> notificationUuids = null)
        {
            try
            {
                ResolveContainerObjects();

                if (notificationUuids == null)
                {
                    notificationUuids = GetNotificationUuidList();
                }
                foreach (var uuid in notificationUuids)
                {
                    //ACTIVE PROGRAM INFO NOTIFICATIONS
                    if (uuid == ActiveProgramInfoNotifUuid)
                    {
                        // Only recorded UUIDs are torn down, so unregistering twice, or before
                        // registering, does nothing for that UUID.
                        if (_registeredUuids.Contains(ActiveProgramInfoNotifUuid))
                        {
                            PairedHis pairedHis = GetPairedHis();
                            _activeProgramInfoManager.UnRegisterActiveProgramInfo(pairedHis.LeftHi);
                            _activeProgramInfoManager.UnRegisterActiveProgramInfo(pairedHis.RightHi);
                            // Removed only after both device calls; if one throws, the UUID stays
                            // recorded and NotifyUi keeps forwarding its data.
                            _registeredUuids.Remove(uuid);
                        }
                    }

                    //FB4H DATA NOTIFICATIONS
                    if (uuid == Fb4hDataNotifUuid)
                    {
                        if (_registeredUuids.Contains(Fb4hDataNotifUuid))
                        {
                            PairedHis pairedHis = GetPairedHis();
                            _dataFetchingService.UnregisterFb4HNotification(pairedHis.LeftHi);
                            _dataFetchingService.UnregisterFb4HNotification(pairedHis.RightHi);
                            _registeredUuids.Remove(uuid);
                        }
                    }
                }

                return true;
            }
            catch (System.Exception exception)
            {
                Log.Message("Exception occured in RegisterNotifications()\n" + exception.Message + "\n" + exception.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Drops data for unrecorded UUIDs silently. For example, after a default
        /// RegisterNotifications, battery-level data is dropped, because that UUID is never
        /// recorded.
        /// </summary>
        public void NotifyUi(string characteristicUuid, object data)
        {
            if (_registeredUuids.Contains(characteristicUuid))
            {
                // Casting to dynamic makes the NotificationReceived call bind at run time to the
                // actual type of data; if no member fits that type, a RuntimeBinderException is
                // thrown.
                _bleNotificationCallback.NotificationReceived(characteristicUuid, (dynamic)data);
            }
        }

        private void ResolveContainerObjects()
        {
            //The interachble parameters will not be resolved by the container!
            if (_activeProgramInfoManager == null)
            {
                // Resolved once and then reused for the life of this object.
                _activeProgramInfoManager = _locator.Resolve<IActiveProgramInfoManager>();
            }
        }

        private IList<string> GetNotificationUuidList()
        {
            // A new list is built on each call, so a caller holding it cannot alter another
            // caller's list.
            var uuids = new List<string>();
            uuids.Add(ActiveProgramInfoNotifUuid);
            uuids.Add(BatteryLevelNotifUuid);
            uuids.Add(HiPresenceNotifUuid);
            uuids.Add(InteractionDetectPresetInfoNotifUuid);
            uuids.Add(Fb4hDataNotifUuid);
            return uuids;
        }
    }
}
