/*
 * Registers the BLE parsers, managers and services with a service locator in one call, pairing
 * some concrete types with an interface and leaving the others unpaired.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using TeleCare.Hi.Ble.Services;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;

namespace TeleCare.Hi.Ble
{
    public class Bootstrapper
    {
        
        /// <summary>
        /// Static, so it needs no instance; every registration goes through a single
        /// RegisterMultiple call on the locator that is passed in.
        /// </summary>
        public static void Init(ILocator locator)
        {
            // Each key is a concrete type, and its value is either an interface paired with it or
            // null. Keys must be distinct, because the collection initializer calls
            // Dictionary.Add, so a repeated type would throw ArgumentException before
            // RegisterMultiple runs.
            locator.RegisterMultiple(new Dictionary<Type, Type>
            {
                { typeof(DeviceInfoServiceParser), null },
                { typeof(AnswerParserUtils), null },
                { typeof(ActiveProgramInfoParser), null },
                { typeof(Fb4HParser), null },
                { typeof(TaltalinHiServiceParser), null },
                { typeof(TerminalIoServiceParser), null },
                { typeof(BatteryServiceParser), null },
                { typeof(TaltalinBondingServiceParser), null },
                { typeof(BondingService), typeof(IBondingService) },
                { typeof(BleAnswerParser), typeof(IBleAnswerParser) },
                { typeof(DataFetchingService), typeof(IDataFetchingService) },
                { typeof(BleAdapter), typeof(IBleAdapter) },
                { typeof(PairedHis), null },
                { typeof(BatteryStatusManager), typeof(IBatteryStatusManager) },
                { typeof(ObleVolumeManager), typeof(IObleVolumeManager) },
                { typeof(BleNotificationManager), typeof(IBleNotificationManager) },
                { typeof(Fb4HManager), typeof(IFb4HManager) },
                { typeof(ActiveProgramInfoManager), typeof(IActiveProgramInfoManager) },
                { typeof(BleCommandManager), typeof(IBleCommandManager) },
                { typeof(CommandFactory), null },
                { typeof(BondedDeviceProcessor), typeof(IBondedDeviceProcessor) },
                { typeof(BleConnectionManager), typeof(IBleConnectionManager) }
            });
        }
    }
}
