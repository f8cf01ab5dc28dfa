/*
 * Picks pairing channels, either from the device ID or at random, from a settable collection, and
 * checks a channel with a sync action.
 */
using System;
using System.Collections.Generic;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
	public interface IPairingChannelService
	{
		PairingChannel<int> SelectChannelForDeviceId();

		PairingChannel<int> SelectRandomChannel();

		void CheckAndSyncPairingChannel(Action SyncAction);

		IEnumerable<PairingChannel<int>> PairingChannels { get; set; }

	}
}
