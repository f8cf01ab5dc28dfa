/*
 * Double tinnitus slider value with constants for a 0–15 range and a middle of 7.
 */
using GalneNix.Builder;

namespace GalneNix.Models
{
	public struct DeviceTinnitus
	{
		public static readonly int TinnitusSliderMiddleValue = 7;

		public const int TinnitusSliderMaxValue = 15;

		public const int TinnitusSliderMinValue = 0;

		public double Value { get; private set; }

		public DeviceTinnitus(double value) : this()
		{
			Value = value;
		}

		/// <summary>
		/// The cast truncates toward zero, so 7.9 becomes 7.
		/// </summary>
		public static implicit operator int(DeviceTinnitus deviceTinnitus)
		{
			return (int)deviceTinnitus.Value;
		}
	}
}
