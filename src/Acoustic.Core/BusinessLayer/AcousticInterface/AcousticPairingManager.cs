/*
 * Picks a random address from channels 1 to 15 (Next excludes its upper bound, hence the + 1); the
 * lock guards the one shared Random.
 */
using System;

namespace Acoustic.Core.BusinessLayer.AcousticInterface
{
    public class AcousticPairingManager : IAcousticPairingManager
    {
        private const int FirstChannel = 1;
        private const int LastChannel = 15;

        private readonly Random _random = new Random();
        private readonly object _lock = new object();

        public byte GetPairingAddress()
        {
            lock (_lock)
            {
                return (byte)_random.Next(FirstChannel, LastChannel + 1);
            }
        }
    }
}
