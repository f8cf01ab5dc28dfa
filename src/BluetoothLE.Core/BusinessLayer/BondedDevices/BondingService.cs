/*
 * Gathers the TV-box devices bonded to the left and right aids from BLE notifications, and removes
 * pairings on request. StartBondedDeviceDiscovery replaces the three shared lists and, one second
 * later, sends an access command to both aids. The answers arrive through the notification handler
 * that RegisterBondedDeviceInfo subscribes on each aid. That handler files each TV box under its
 * side and merges it into the deduplicated list. Both clear methods send clear commands and then
 * restart discovery two seconds later on a background continuation.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Communication;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    /// <summary>
    /// Keeps one list of devices reported by the left aid, one by the right aid, and a merged list
    /// without duplicate addresses; all three are static, so every instance shares them. Bonded
    /// device access commands (1 access, 2 clear) go through IBleCommandManager.
    /// </summary>
    public class BondingService : IBondingService
    {
        private const string LogTag = "BondedDeviceManager";
        /// <summary>
        /// Service and characteristic that RegisterBondedDeviceInfo and UnregisterBondedDeviceInfo
        /// look up on each aid.
        /// </summary>
        private const string BondedDeviceInfoServiceGuid = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
        private const string BondedDeviceInfoCharacteristicGuid = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";
        /// <summary>
        /// The per-side lists keep the handle each aid reported for a device, and ClearBondedDevice
        /// looks handles up here. All three lists are null until StartBondedDeviceDiscovery first
        /// runs.
        /// </summary>
        private static List<BondedDevice> _bondedDeviceListRight;
        private static List<BondedDevice> _bondedDeviceListLeft;
        private static List<BondedDevice> _bondedDeviceList;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly IBondedDeviceProcessor _bondedDeviceProcessor;
        private readonly IBleCommandManager _bleCommandManager;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly ILogger _logger;

        public BondingService(IBleCommandManager bleCommandManager, IBleAdapter bleAdapter,
            IBleNotificationManager bleNotificationManager, IBondedDeviceProcessor bondedDeviceProcessor,
            IBleAnswerParser bleAnswerParser, IFoundationConfigurationManager configurationManager, ILogger logger)
        {
            _configurationManager = configurationManager;
            _logger = logger;
            _bleCommandManager = bleCommandManager;
            _bleAdapter = bleAdapter;
            _bleNotificationManager = bleNotificationManager;
            _bondedDeviceProcessor = bondedDeviceProcessor;
            _bleAnswerParser = bleAnswerParser;
        }

        #region IBondingService implementation

        /// <summary>
        /// Hands out the live shared list, not a copy. It is null before the first discovery.
        /// </summary>
        public IList<BondedDevice> GetAllBondedDevices()
        {
            return _bondedDeviceList;
        }

        public void ClearAllBondedDevice()
        {
            // Handle 0x00 together with EnumEarSide.Both addresses every pairing on both aids at
            // once.
            var bondedDeviceAccessCommand = new BondedDeviceAccessCommand(
                0x02,
                0x00,
                EnumEarSide.Both
            );

            _bleCommandManager.ExecuteCommand(bondedDeviceAccessCommand);

            // Discovery runs on a continuation two seconds later, so this method returns before
            // the lists are rebuilt. Exceptions in that continuation are not observed here.
            Task.Delay(2000).ContinueWith(t =>
            {
                StartBondedDeviceDiscovery();
            });
        }

        public void ClearBondedDevice(BondedDevice device)
        {
            // With Both, one device may hold a different handle on each aid, so the handle is
            // looked up per side by its address.
            var side = _configurationManager.PairedHiSide;

            if (side.Equals(EnumEarSide.Both))
            {
                 byte deviceHandleRight = GetDeviceHandle(_bondedDeviceListRight, device);
                 byte deviceHandleLeft = GetDeviceHandle(_bondedDeviceListLeft, device);

                // GetDeviceHandle gives 0x00 when the address is absent from that side's list.
                // Because 0x00 is also the all-devices handle used in ClearAllBondedDevice, it is
                // never sent from here.
                if (deviceHandleRight != 0x00)
                {
                    var bondedDeviceAccessCommandRight = new BondedDeviceAccessCommand(
                        0x02,
                        deviceHandleRight,
                        EnumEarSide.Right
                    );
                    
                     _bleCommandManager.ExecuteCommand(bondedDeviceAccessCommandRight);
                    _logger.Log(LogTag, "Sent Clear command for right: " + deviceHandleRight);
                }
                
                if (deviceHandleLeft != 0x00)
                {
                    var bondedDeviceAccessCommandLeft = new BondedDeviceAccessCommand(
                        0x02,
                        deviceHandleLeft,
                        EnumEarSide.Left
                    );

                    // The left command is sent 500 ms after the right one on a continuation, so
                    // the log line below runs before the command actually goes out.
                    Task.Delay(500).ContinueWith(arg => { _bleCommandManager.ExecuteCommand(bondedDeviceAccessCommandLeft); });
                    _logger.Log(LogTag, "Sent Clear command for left: " + deviceHandleLeft);
                }
                
            }
            else
            {
                // With a single paired side, the handle carried by the given device is used as it
                // is.
                var bondedDeviceAccessCommand = new BondedDeviceAccessCommand(
                    0x02,
                    device.DeviceHandle,
                    side
                );

                _bleCommandManager.ExecuteCommand(bondedDeviceAccessCommand);
            }

            // List.Remove uses BondedDevice's default equality, which is reference equality unless
            // Equals is overridden. The side lists are left alone until the rediscovery below
            // rebuilds all three.
            _bondedDeviceList.Remove(device);

            // Discovery restarts after 2000 ms, so the left clear command, sent at 500 ms, has
            // gone out before the lists are reset.
            Task.Delay(2000).ContinueWith(t =>
            {
                StartBondedDeviceDiscovery();
            });
        }

        /// <summary>
        /// Returns false without any BLE call when no device is given. Otherwise it returns true
        /// once notifications have started, and lookup failures reach the caller as exceptions
        /// through the task.
        /// </summary>
        public async Task<bool> RegisterBondedDeviceInfo(IDevice hi)
        {
            if (hi != null)
            {
                var service = await _bleAdapter.GetService(hi, BondedDeviceInfoServiceGuid);
                var characteristic = await _bleAdapter.GetCharacteristic(service,
                    BondedDeviceInfoCharacteristicGuid);

                await
                    _bleAdapter.StartNotify(characteristic, BondedDeviceInfoNotificationReceived);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exceptions from the service or characteristic lookup reach the caller through the task.
        /// </summary>
        public async Task UnregisterBondedDeviceInfo(IDevice hi)
        {
            if (hi != null)
            {
                var service = await _bleAdapter.GetService(hi, BondedDeviceInfoServiceGuid);
                var characteristic = await _bleAdapter.GetCharacteristic(service,
                    BondedDeviceInfoCharacteristicGuid);

                _bleAdapter.StopNotify(characteristic);
            }
        }

        public void StartBondedDeviceDiscovery()
        {
            // Fresh lists are created instead of clearing the old ones, so a list obtained earlier
            // from GetAllBondedDevices keeps its previous contents.
            _bondedDeviceList = new List<BondedDevice>();
            _bondedDeviceListLeft = new List<BondedDevice>();
            _bondedDeviceListRight = new List<BondedDevice>();

            // One second later both aids are asked for their bonded devices; each answers with one
            // BondedDeviceInfo notification per device.
            Task.Delay(1000).ContinueWith(t =>
            {
                _bleCommandManager.ExecuteCommand(new BondedDeviceAccessCommand(
                    0x01,
                    0x00,
                    EnumEarSide.Both
                ));
            });
        }

        #endregion

        /// <summary>
        /// Called for each notification on the info characteristic; hiId identifies which aid sent
        /// it.
        /// </summary>
        private void BondedDeviceInfoNotificationReceived(string characteristic, string hiId, byte[] data)
        {
            // An id that matches neither configured RF address gives None. Such a device still
            // reaches the merged list, but neither side list.
            var side = GetEarSide(hiId);

            if (data != null && data.Length == 8) //only valid for 8 byte answers
            {
                // The parsed device supplies the type, handle and address used below.
                BondedDevice bondedDevice = _bleAnswerParser.Parse(characteristic, data);

                // each deviceType is returnend twice. Once as the right, once as the left device. This check only applies for TV device var
                if (bondedDevice.DeviceType == EnumBondedDeviceType.TVBox)
                {
                    _logger.Log(LogTag,
                        "Device Type: " + bondedDevice.DeviceType + " :: " + "DeviceHandle: " +
                        bondedDevice.DeviceHandle);

                    switch (side)
                    {
                        case EnumEarSide.Left:
                            // The side lists keep every report, including a repeated one, so a
                            // later GetDeviceHandle returns the first handle that matches.
                            _bondedDeviceListLeft.Add(bondedDevice);
                            break;
                        case EnumEarSide.Right:
                            _bondedDeviceListRight.Add(bondedDevice);
                            break;
                        default:
                            _logger.Log(LogTag, "Deafult case executed in switch : EnumEarSide.None or EnumEarSide.Both");
                            break;
                    }
                    // Merging skips an address that is already present. When both aids report the
                    // same TV box, the second copy leaves the merged list unchanged, and the first
                    // reported handle is the one kept there.
                    _bondedDeviceList = _bondedDeviceProcessor.MergeBondedDeviceList(_bondedDeviceList, bondedDevice);

                    // The UI is notified once for each accepted TV box, with no payload, so it can
                    // refresh once for each aid's answer.
                    _bleNotificationManager.NotifyUi(characteristic, null);
                }
            }
        }

        /// <summary>
        /// Returns the handle of the first entry whose address matches, or 0x00 when none does;
        /// ClearBondedDevice treats 0x00 as not bonded on that side.
        /// </summary>
        private byte GetDeviceHandle(List<BondedDevice> deviceList, BondedDevice device)
        {
            foreach (var bondedDevice in deviceList)
            {
                if (CompareDeviceAddress(bondedDevice.DeviceAddress, device.DeviceAddress))
                {
                    return bondedDevice.DeviceHandle;
                }
            }
            return 0x00;
        }

        /// <summary>
        /// The left address is checked before the right one, so an id equal to both maps to Left.
        /// </summary>
        private EnumEarSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_configurationManager.RfAddressLeft))
            {
                return EnumEarSide.Left;
            }
            if (hiId.Equals(_configurationManager.RfAddressRight))
            {
                return EnumEarSide.Right;
            }
            return EnumEarSide.None;
        }

        /// <summary>
        /// Same byte-wise check as BondedDeviceProcessor.CompareDeviceAddress: true unless a byte
        /// differs within address1's length, and address2 must not be shorter than address1.
        /// </summary>
        private bool CompareDeviceAddress(byte[] address1, byte[] address2)
        {
            bool result = true;

            for (int i = 0; i < address1.Length; i++)
            {
                if (address1[i] != address2[i])
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
