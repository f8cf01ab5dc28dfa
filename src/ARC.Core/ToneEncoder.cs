// The ARC tone frame, this app's own encoding (binary FSK):
//
//   PCM         16-bit signed little-endian, mono, ToneGenerationParameters.Instance.SampleRate samples a second
//   layout      20 ms silence | start marker: 40 ms of 1000 Hz | 4 bytes | 20 ms silence
//   bytes       [frame type] [address] [command] [checksum], each sent most significant bit first
//   frame type  0xA5 command, 0x5A pairing request (its command byte is 0)
//   checksum    (256 - (type + address + command) % 256) % 256: the four bytes add up to 0 modulo 256
//   bits        10 ms each (100 baud); 0 = 2000 Hz, 1 = 3000 Hz
//   amplitude   70 % of full scale
//
// Every tone fills its slot with whole periods (40, 20 or 30), so each slot starts and ends at phase 0 and the
// signal has no clicks between slots. A frame lasts 400 ms.

using System;

namespace ARC.Core
{
    internal static class ToneEncoder
    {
        public const byte CommandFrame = 0xA5;
        public const byte PairingRequestFrame = 0x5A;

        private const int SilenceMilliseconds = 20;
        private const int MarkerMilliseconds = 40;
        private const int BitMilliseconds = 10;
        private const int MarkerFrequency = 1000;
        private const int ZeroFrequency = 2000;
        private const int OneFrequency = 3000;
        private const double Amplitude = 0.7 * short.MaxValue;

        public static byte[] EncodeCommand(byte address, byte command)
        {
            return Encode(CommandFrame, address, command);
        }

        public static byte[] EncodePairingRequest(byte address)
        {
            return Encode(PairingRequestFrame, address, 0);
        }

        /// <summary>
        /// The playing time of a tone made here, in milliseconds.
        /// </summary>
        public static int GetDurationMilliseconds(byte[] tone)
        {
            return (int)(tone.Length / 2 * 1000L / ToneGenerationParameters.Instance.SampleRate);
        }

        private static byte[] Encode(byte type, byte address, byte command)
        {
            var frame = new[] { type, address, command, (byte)(256 - (type + address + command) % 256) };
            var sampleRate = ToneGenerationParameters.Instance.SampleRate;
            var silenceSamples = sampleRate * SilenceMilliseconds / 1000;
            var markerSamples = sampleRate * MarkerMilliseconds / 1000;
            var bitSamples = sampleRate * BitMilliseconds / 1000;

            var pcm = new byte[2 * (2 * silenceSamples + markerSamples + frame.Length * 8 * bitSamples)];
            var position = 2 * silenceSamples;
            position = WriteTone(pcm, position, MarkerFrequency, markerSamples, sampleRate);
            foreach (var value in frame)
            {
                for (var bit = 7; bit >= 0; bit--)
                {
                    var frequency = ((value >> bit) & 1) == 1 ? OneFrequency : ZeroFrequency;
                    position = WriteTone(pcm, position, frequency, bitSamples, sampleRate);
                }
            }
            return pcm;
        }

        private static int WriteTone(byte[] pcm, int position, int frequency, int samples, int sampleRate)
        {
            for (var i = 0; i < samples; i++)
            {
                var sample = (short)Math.Round(Amplitude * Math.Sin(2 * Math.PI * frequency * i / sampleRate));
                pcm[position++] = (byte)sample;
                pcm[position++] = (byte)(sample >> 8);
            }
            return position;
        }
    }
}
