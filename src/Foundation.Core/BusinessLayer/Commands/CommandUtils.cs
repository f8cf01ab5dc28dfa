using System;
using Foundation.Core.BusinessLayer.DataStructures;

namespace Foundation.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Converts the sound balance slider (0..15, 8 for no tilt, as SoundBalanceUtils has it) to the hearing aid's sound control value, a 4-bit two's
    /// complement number from -8 to 7, and back. Every sound control shape uses the same scale.
    /// </summary>
    public class CommandUtils
    {
        private const int SliderCentre = 8;

        public byte GetSoundBalanceValue(int soundBalance, Program program)
        {
            var signed = Math.Max(-8, Math.Min(7, soundBalance - SliderCentre));
            return (byte)(signed & 0x0F);
        }

        public int GetSoundBalanceSliderValue(int soundBalance, int soundControlShape)
        {
            var nibble = soundBalance & 0x0F;
            var signed = nibble > 7 ? nibble - 16 : nibble;
            return signed + SliderCentre;
        }
    }
}
