/*
 * Converts a sound balance slider position into a signed value stored as a 4-bit two's-complement
 * byte.
 */
using System.Collections.Generic;

namespace GalneNix
{
    public class SoundBalanceUtils
    {
        private readonly Dictionary<int, byte> _twosComplement;

        private int MaxSBLevel
        {
            get => 15;
        }

        private byte GetTwosComplement(int number)
        {
            // A number outside -8..7 is not found, and TryGetValue then leaves the default, so the
            // result is 0.
            _twosComplement.TryGetValue(number, out byte twosComplement);
            return twosComplement;
        }

        public byte GetSoundBalanceAcousticValue(int sliderValue)
        {
            // The offset is 7 - 15 = -8. Slider 0 gives -8 (byte 8), slider 8 gives 0, and slider
            // 15 gives 7. Values below 0 or above 15 fall outside the table and yield 0.
            int soundBalanceDecimalValue = sliderValue + 7 - MaxSBLevel;

            return GetTwosComplement(soundBalanceDecimalValue);
        }

        public SoundBalanceUtils()
        {
            var twosComplement = new Dictionary<int, byte>();
            twosComplement.Add(0, 0);
            twosComplement.Add(1, 1);
            twosComplement.Add(2, 2);
            twosComplement.Add(3, 3);
            twosComplement.Add(4, 4);
            twosComplement.Add(5, 5);
            twosComplement.Add(6, 6);
            twosComplement.Add(7, 7);
            twosComplement.Add(-1, 15);
            twosComplement.Add(-2, 14);
            twosComplement.Add(-3, 13);
            twosComplement.Add(-4, 12);
            twosComplement.Add(-5, 11);
            twosComplement.Add(-6, 10);
            twosComplement.Add(-7, 9);
            twosComplement.Add(-8, 8);
            _twosComplement = twosComplement;
        }
    }
}
