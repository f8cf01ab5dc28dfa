/*
 * Forwards a fallback notice with its acoustic flag to OnFallBack subscribers, doing nothing when
 * none subscribed.
 */
using System;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
	class BleConnectionCallbackHandler : IBleConnectionCallbackHandler
	{
		public event EventHandler<bool> OnFallBack;

		public void FallBackInfoRecieved(bool isAcoustic)
		{
			if (OnFallBack == null)
			{
				return;
			}

			OnFallBack(this, isAcoustic);
		}
	}
}
