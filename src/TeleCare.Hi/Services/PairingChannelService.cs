/*
 * Picks one channel from PairingChannels, either deterministically from the hash code of DeviceId
 * or at random. It also runs a caller-supplied action when the shared pairing channel exists and
 * has changed. PairingChannels is assigned by callers, not by the constructor, and must be set
 * before any selection. Both selectors compute an index and then look it up with ElementAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneNix.Device.Identification;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public class PairingChannelService : IPairingChannelService
    {
        public virtual DeviceId DeviceId { get; set; }

        public virtual IEnumerable<PairingChannel<int>> PairingChannels { get; set; }

        private readonly ISharedPairingChannel _sharedPairingChannel;

        public PairingChannelService(IDeviceIdProvider deviceIdProvider, ISharedPairingChannel sharedPairingChannel)
        {
            // With a null provider the constructor returns early, leaving DeviceId and
            // _sharedPairingChannel unset.
            if (deviceIdProvider == null)
            {
                return;
            }

            _sharedPairingChannel = sharedPairingChannel;
            DeviceId = deviceIdProvider.DeviceId;
        }

        public virtual PairingChannel<int> SelectChannelForDeviceId()
        {
            int channelIndex = GetIndexOfChannelToBeSelectedForDeviceId();

            return GetChannelForIndex(channelIndex);
        }

        private PairingChannel<int> GetChannelForIndex(int channelIndex)
        {
            return PairingChannels.ElementAt(channelIndex);
        }

        public virtual PairingChannel<int> SelectRandomChannel()
        {
            int channelIndex = GetRandomIndexOfChannelToBeSelected();

            return GetChannelForIndex(channelIndex);
        }

        public virtual int GetIndexOfChannelToBeSelectedForDeviceId()
        {
            // The absolute hash is reduced modulo the channel count. For example, a hash of 17
            // with 3 channels gives index 2. The same hash always maps to the same channel.
            int hashOfAppId = Math.Abs(DeviceId.GetHashCode());

            int numberOfPairingChannels = PairingChannels.Count();

            if (numberOfPairingChannels == 0)
            {
                return 0;
            }

            return hashOfAppId % numberOfPairingChannels;
        }

        public virtual int GetRandomIndexOfChannelToBeSelected()
        {
            int numberOfPairingChannels = PairingChannels.Count();

            if (numberOfPairingChannels == 0)
            {
                return 0;
            }

            var random = new Random();
            // Next(n) already returns 0 to n-1, so the modulo leaves the value unchanged; with 4
            // channels the index is 0 to 3.
            return random.Next(numberOfPairingChannels) % numberOfPairingChannels;
        }

        public void CheckAndSyncPairingChannel(Action SyncAction)
        {
            // IsPairingChannelChanged is queried only when the channel exists, and the action runs
            // synchronously on the caller's thread.
            if (_sharedPairingChannel.IsPairingChannelExists() && _sharedPairingChannel.IsPairingChannelChanged())
            {
                SyncAction.Invoke();
            }
        }
    }
}
