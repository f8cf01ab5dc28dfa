/*
 * Integer equalizer band value; BandEqualizerDefaultValue has no initializer, so it reads 0.
 */
namespace GalneNix.Models
{
	public struct DeviceBandEqualizer
	{
		public static readonly int BandEqualizerDefaultValue;

		public int Value { get; private set; }

		public DeviceBandEqualizer(int value) : this()
		{
			Value = value;
		}
	}
}
