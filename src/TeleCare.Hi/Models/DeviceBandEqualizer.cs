/*
 * Holds one equalizer band setting as an int, settable only through the constructor, with a static
 * default value of zero.
 */
using JetBrains.Annotations;

namespace TeleCare.Hi.Models
{
    public struct DeviceBandEqualizer
    {
        [UsedImplicitly]
        public int Value { get; private set; }

        [UsedImplicitly]
        public static readonly int BandEqualizerDefaultValue = 0;

        [UsedImplicitly]
        public DeviceBandEqualizer(int value) : this()
        {
            Value = value;
        }
    }
}
