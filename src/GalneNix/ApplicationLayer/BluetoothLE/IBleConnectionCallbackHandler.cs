/*
 * Contract for receiving fallback info as an acoustic flag, plus a bool fallback event.
 */
using System;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
    public interface IBleConnectionCallbackHandler
    {
        event EventHandler<bool> OnFallBack;

        void FallBackInfoRecieved(bool isAcoustic);
    }
}
