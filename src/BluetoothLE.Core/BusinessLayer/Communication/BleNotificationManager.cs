/*
 * Sets up and tears down BLE notifications on the two devices held in PairedHis. Registration
 * resolves its helper managers from the Autofac container and picks a UUID list, either the
 * caller's or one chosen by application. It then looks up each characteristic on the left and
 * right device, stores it in PairedHis, and asks the matching manager to register each device.
 * Unregistration sends the same UUIDs to the matching unregister calls and then clears the stored
 * characteristics. NotifyUi passes incoming data to the callbacks found during resolution, so it
 * does nothing until a register or unregister call has run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using BluetoothLE.Core.BusinessLayer.BondedDevices;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;
using IDevice = Plugin.BLE.Abstractions.Contracts.IDevice;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
  public class BleNotificationManager : IBleNotificationManager
  {
    /// <summary>
    /// Resolved on first use by ResolveContainerObjects rather than injected, like the other
    /// non-readonly manager fields.
    /// </summary>
    private IBondingService _bondingService;

    private const string LogTag = "BleNotificationManager";
    private readonly IBleAdapter _bleAdapter;
    private IActiveProgramInfoManager _activeProgramInfoManager;
    private IBatteryStatusManager _batteryStatusManager;
    private readonly IDataFetchingService _dataFetchingService;
    private readonly ILogger _logger;
    private readonly PairedHis _pairedHis;

    private IObleVolumeManager _obleVolumeManager;

    /// <summary>
    /// Null until ResolveContainerObjects finds at least one registered callback; NotifyUi checks
    /// for this.
    /// </summary>
    private IEnumerable<IBleNotificationCallback> _bleNotificationCallbacks;

    /// <summary>
    /// Takes the collaborators used from construction on; the managers come from the container
    /// later.
    /// </summary>
    public BleNotificationManager(PairedHis pairedHis, ILogger logger, IDataFetchingService dataFetchingService, IBleAdapter bleAdapter)
    {
      _pairedHis = pairedHis;
      _logger = logger;
      _dataFetchingService = dataFetchingService;
      _bleAdapter = bleAdapter;
    }

    /// <summary>
    /// Every characteristic lookup finishes before any registration starts, so a failed lookup
    /// stops the call before any manager is touched. Any exception is logged and rethrown, so false
    /// is never returned; registrations made before a later failure stay in place.
    /// </summary>
    public async Task<bool> RegisterNotifications(IList<string> notificationUuids = null)
    {
      try
      {
        // Must run first so the manager fields used by the switch below are set.
        ResolveContainerObjects();
        if (notificationUuids == null)
        {
          notificationUuids = GetNotificationUuidList();
        }

        await DiscoverCharacteristics(notificationUuids);

        // Matching is exact and case-sensitive, so a lowercase UUID or one not listed here is
        // skipped without error. A list holding both program-info UUIDs registers program info
        // twice on each device.
        foreach (var uuid in notificationUuids)
        {
          switch (uuid)
          {
            case "8B8225E0-0F0C-40BB-B422-3770FA72A864":
            case "C8F7FAC0-21B2-45B8-87F8-BD49A13EFF49":
              await _activeProgramInfoManager.RegisterActiveProgramInfo(_pairedHis.LeftHi);
              await _activeProgramInfoManager.RegisterActiveProgramInfo(_pairedHis.RightHi);
              break;
            case "00002A19-0000-1000-8000-00805F9B34FB":
              await _batteryStatusManager.RegisterBatteryStatus(_pairedHis.LeftHi);
              await _batteryStatusManager.RegisterBatteryStatus(_pairedHis.RightHi);
              break;
            case "34DFC7CB-5252-430B-BA6D-DF2FE87914E7":
              await _bondingService.RegisterBondedDeviceInfo(_pairedHis.LeftHi);
              await _bondingService.RegisterBondedDeviceInfo(_pairedHis.RightHi);
              break;
            case "8B820C6D-0F0C-40BB-B422-3770FA72A864":
              await _obleVolumeManager.RegisterObleVolume(_pairedHis.LeftHi);
              await _obleVolumeManager.RegisterObleVolume(_pairedHis.RightHi);
              break;
            case "C8F73C59-21B2-45B8-87F8-BD49A13EFF49":
              // Unlike the other cases this registers only once, on the device GetMasterHi
              // returns, although discovery stored the characteristic for both devices.
              await _dataFetchingService.RegisterFb4HNotification(_pairedHis.GetMasterHi());
              break;
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger.File(LogTag,"Exception occured in RegisterNotifications()\n" + ex.Message + "\n" + ex.StackTrace);
        // The bare rethrow keeps the original stack trace for the caller after logging.
        throw;
      }
    }

    /// <summary>
    /// Each UUID gets its own try block, so one failing unregistration is logged and the rest still
    /// run. Characteristics are then cleared and true is always returned.
    /// </summary>
    public async Task<bool> UnRegisterNotifications(IList<string> notificationUuids = null)
    {
      ResolveContainerObjects();
      if (notificationUuids == null)
      {
        notificationUuids = GetNotificationUuidList();
      }

      foreach (var uuid in notificationUuids)
      {
        try
        {
          switch (uuid)
          {
            case "8B8225E0-0F0C-40BB-B422-3770FA72A864":
            case "C8F7FAC0-21B2-45B8-87F8-BD49A13EFF49":
              await _activeProgramInfoManager.UnRegisterActiveProgramInfo(_pairedHis.LeftHi);
              await _activeProgramInfoManager.UnRegisterActiveProgramInfo(_pairedHis.RightHi);
              break;
            case "00002A19-0000-1000-8000-00805F9B34FB":
              await _batteryStatusManager.UnRegisterBatteryStatus(_pairedHis.LeftHi);
              await _batteryStatusManager.UnRegisterBatteryStatus(_pairedHis.RightHi);
              break;
            case "34DFC7CB-5252-430B-BA6D-DF2FE87914E7":
              await _bondingService.UnregisterBondedDeviceInfo(_pairedHis.LeftHi);
              await _bondingService.UnregisterBondedDeviceInfo(_pairedHis.RightHi);
              break;
            case "8B820C6D-0F0C-40BB-B422-3770FA72A864":
              await _obleVolumeManager.UnRegisterObleVolume(_pairedHis.LeftHi);
              await _obleVolumeManager.UnRegisterObleVolume(_pairedHis.RightHi);
              break;
            case "C8F73C59-21B2-45B8-87F8-BD49A13EFF49":
              await _dataFetchingService.UnregisterFb4HNotification(_pairedHis.GetMasterHi());
              break;
          }
        }
        catch (Exception ex)
        {
          _logger.File(LogTag,"Exception occured in UnRegisterNotifications()\n" + ex.Message + "\n" + ex.StackTrace);
        }
      }
      // Runs even when some unregistrations failed, so the next RegisterNotifications has to look
      // up every characteristic again.
      _pairedHis.ClearCharacteristics();
      return true;
    }

    /// <summary>
    /// The UUID is uppercased before dispatch: "c8f73c59-21b2-45b8-87f8-bd49a13eff49" reaches the
    /// callbacks as "C8F73C59-21B2-45B8-87F8-BD49A13EFF49", the same form as the constants in this
    /// class. Callbacks run one after another on the caller's thread, and an exception from one
    /// stops the rest.
    /// </summary>
    public void NotifyUi(string characteristicUuid, dynamic data)
    {
      if (_bleNotificationCallbacks != null)
      {
        foreach (var bleNotificationCallback in _bleNotificationCallbacks)
        {
          bleNotificationCallback.NotificationReceived(characteristicUuid.ToUpper(), data);
        }
      }
    }

    /// <summary>
    /// Each manager field is resolved only while it is still null, so later calls reuse the first
    /// instances. The callback list is resolved again on every call when any callback is
    /// registered; otherwise it keeps its previous value.
    /// </summary>
    private void ResolveContainerObjects()
    {
      using (var lifetime = AutofacContainer.IoCContainer.BeginLifetimeScope())
      {
        if (_activeProgramInfoManager == null)
        {
          _activeProgramInfoManager = lifetime.Resolve<IActiveProgramInfoManager>();
        }

        if (_batteryStatusManager == null)
        {
          _batteryStatusManager = lifetime.Resolve<IBatteryStatusManager>();
        }

        if (_bondingService == null)
        {
          _bondingService = lifetime.Resolve<IBondingService>();
        }

        if (_obleVolumeManager == null)
        {
          _obleVolumeManager = lifetime.Resolve<IObleVolumeManager>();
        }

        if (lifetime.IsRegistered<IBleNotificationCallback>())
        {
          _bleNotificationCallbacks = lifetime.Resolve<IEnumerable<IBleNotificationCallback>>();
        }
      }
    }

    /// <summary>
    /// Both application branches add the same five entries. Any other application gets an empty
    /// list, so registering does nothing and unregistering only clears characteristics. The first
    /// entry comes from TaltalinHiService.ActiveProgramInfo and reaches the program-info case only
    /// if it equals one of those two strings.
    /// </summary>
    private IList<string> GetNotificationUuidList()
    {
      IList<string> list = new List<string>();
      switch (AppData.ApplicationName)
      {
        case Foundation.Core.BusinessLayer.Configuration.EnumApplication.Amebis:
          list.Add(TaltalinHiService.ActiveProgramInfo);
          list.Add("00002A19-0000-1000-8000-00805F9B34FB");
          list.Add("34DFC7CB-5252-430B-BA6D-DF2FE87914E7");
          list.Add("8B820C6D-0F0C-40BB-B422-3770FA72A864");
          list.Add("C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
          break;
        case Foundation.Core.BusinessLayer.Configuration.EnumApplication.Siemens:
        case Foundation.Core.BusinessLayer.Configuration.EnumApplication.GalneNix:
          list.Add(TaltalinHiService.ActiveProgramInfo);
          list.Add("00002A19-0000-1000-8000-00805F9B34FB");
          list.Add("34DFC7CB-5252-430B-BA6D-DF2FE87914E7");
          list.Add("8B820C6D-0F0C-40BB-B422-3770FA72A864");
          list.Add("C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
          break;
      }
      return list;
    }

    /// <summary>
    /// Maps each UUID to the service that holds it and looks it up on both devices. Both
    /// program-info UUIDs look up TaltalinHiService.ActiveProgramInfo rather than the UUID itself.
    /// Unknown UUIDs are skipped, as in the register switch.
    /// </summary>
    private async Task DiscoverCharacteristics(IList<string> notificationUuids)
    {
      foreach (var uuid in notificationUuids)
      {
        switch (uuid)
        {
          case "8B8225E0-0F0C-40BB-B422-3770FA72A864":
          case "C8F7FAC0-21B2-45B8-87F8-BD49A13EFF49":
            await DiscoverCharacteristic(_pairedHis.LeftHi, Services.TaltalinHi, TaltalinHiService.ActiveProgramInfo);
            await DiscoverCharacteristic(_pairedHis.RightHi, Services.TaltalinHi, TaltalinHiService.ActiveProgramInfo);
            break;
          case "00002A19-0000-1000-8000-00805F9B34FB":
            await DiscoverCharacteristic(_pairedHis.LeftHi, "0000180F-0000-1000-8000-00805F9B34FB", "00002A19-0000-1000-8000-00805F9B34FB");
            await DiscoverCharacteristic(_pairedHis.RightHi, "0000180F-0000-1000-8000-00805F9B34FB", "00002A19-0000-1000-8000-00805F9B34FB");
            break;
          case "34DFC7CB-5252-430B-BA6D-DF2FE87914E7":
            await DiscoverCharacteristic(_pairedHis.LeftHi, "0A23AE62-C4C2-43D1-87B1-E8C83839A063", "34DFC7CB-5252-430B-BA6D-DF2FE87914E7");
            await DiscoverCharacteristic(_pairedHis.RightHi, "0A23AE62-C4C2-43D1-87B1-E8C83839A063", "34DFC7CB-5252-430B-BA6D-DF2FE87914E7");
            break;
          case "8B820C6D-0F0C-40BB-B422-3770FA72A864":
            await DiscoverCharacteristic(_pairedHis.LeftHi, Services.TaltalinHi, "8B820C6D-0F0C-40BB-B422-3770FA72A864");
            await DiscoverCharacteristic(_pairedHis.RightHi, Services.TaltalinHi, "8B820C6D-0F0C-40BB-B422-3770FA72A864");
            break;
          case "C8F73C59-21B2-45B8-87F8-BD49A13EFF49":
            await DiscoverCharacteristic(_pairedHis.LeftHi, Services.TaltalinHi, "C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
            await DiscoverCharacteristic(_pairedHis.RightHi, Services.TaltalinHi, "C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
            break;
        }
      }
    }

    /// <summary>
    /// A null device is skipped, and no characteristic is stored for it. Otherwise, whatever
    /// GetCharacteristic returns is stored under the characteristic UUID without a check.
    /// </summary>
    private async Task DiscoverCharacteristic(IDevice hi, string serviceUuid, string characteristicUuid)
    {
      if (hi != null)
      {
        var service = await _bleAdapter.GetService(hi, serviceUuid);
        var characteristic = await _bleAdapter.GetCharacteristic(service, characteristicUuid);
        _pairedHis.SetCharacteristic(hi, characteristicUuid, characteristic);
      }
    }
  }
}
