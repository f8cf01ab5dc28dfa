using System;
using System.Diagnostics;
using System.Threading;

namespace ARC.Core
{
    /// <summary>
    /// Sends commands to the hearing aids as tones (the frame is described in ToneEncoder.cs). Tones are spaced:
    /// a tone is handed to the player only once the previous one has played and a short pause has passed, so commands
    /// sent in a row do not overlap; the caller waits for that.
    /// </summary>
    public static class CommandSender
    {
        private const int PauseMilliseconds = 50;

        private static readonly object Lock = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static long _nextToneAt;

        /// <summary>
        /// Sends the command to the address in ConfigurationManager.Instance.PairingAdress.
        /// </summary>
        public static void SendCommand(byte command, IPlayer player)
        {
            SendCommand(command, ConfigurationManager.Instance.PairingAdress, player);
        }

        public static void SendCommand(byte command, byte address, IPlayer player)
        {
            Play(ToneEncoder.EncodeCommand(address, command), player);
        }

        /// <summary>
        /// Teaches the hearing aids that hear it the address of the following commands.
        /// </summary>
        public static void SendPairingRequest(byte address, IPlayer player)
        {
            Play(ToneEncoder.EncodePairingRequest(address), player);
        }

        private static void Play(byte[] tone, IPlayer player)
        {
            if (player == null)
            {
                throw new ArgumentNullException(nameof(player));
            }

            lock (Lock)
            {
                var wait = _nextToneAt - Clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
                player.PlayTone(tone);
                _nextToneAt = Clock.ElapsedMilliseconds + ToneEncoder.GetDurationMilliseconds(tone) + PauseMilliseconds;
            }
        }
    }
}
