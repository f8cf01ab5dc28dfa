/*
 * Exception type that BleAdapter throws for Bluetooth failures; the two-argument constructor keeps
 * the original exception as the inner exception.
 */
using System;
using Plugin.BLE.Abstractions.Exceptions;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class BluetoothLeException : Exception
    {
        public BluetoothLeException()
        {
        }

        public BluetoothLeException(string message) : base(message)
        {
        }

        public BluetoothLeException(string messge, Exception exception) : base(messge, exception)
        {
        }
    }
}
