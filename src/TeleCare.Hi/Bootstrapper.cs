/*
 * Registers hearing-instrument services with a locator in two independent steps. Init first runs
 * the core bootstrapper and then maps CommandProcessor to ICommandProcessor. InitBluetooth first
 * runs the BLE bootstrapper and then registers the BLE service, the BLE pairing manager and
 * CommandQueueForBleCommands, which has no interface entry.
 */
using System;
using System.Collections.Generic;

using Telravio.Core.MVVM;

using TeleCare.Hi.Ble;
using TeleCare.Hi.Core;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Services;

namespace TeleCare.Hi
{
    public static class Bootstrapper
    {
        public static void Init(ILocator locator)
        {
            Core.Bootstrapper.Init(locator);

            locator.RegisterMultiple(new Dictionary<Type, Type>
            {
                {typeof (CommandProcessor), typeof (ICommandProcessor)}
            });
        }

        public static void InitBluetooth(ILocator locator)
        {
            Ble.Bootstrapper.Init(locator);

            locator.RegisterMultiple
                (
                    new Dictionary<Type, Type>
                    {
                        {typeof (BleService), typeof (IBleService)},
                        {typeof (Ble.Services.BlePairingManager), typeof (IBlePairingManager)},
                        {typeof (CommandQueueForBleCommands), null}
                    }
                );
        }
    }
}
