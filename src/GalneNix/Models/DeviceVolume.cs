/*
 * Double-backed volume with slider constants for a 0–15 scale and a 0–16 mute variant, plus
 * fractional thresholds for range checks. Equality and hash come from Value. Ints convert in
 * through DeviceVolumeBuilder, and conversion to int truncates.
 */
using System;
using GalneNix.Builder;

namespace GalneNix.Models
{
	public struct DeviceVolume
	{
		public static readonly int VolumeMiddleValue = 7;
		public static readonly int VolumeWithMuteMiddleValue = 8;
		public const int VolumeMinValue = 0;
		public const double DeviceVolumeMinThreshold = 0.5;
		public const double DeviceVolumeMaxThreshold = 1d;
		public const int VolumeMaxValue = 15;
		public const int VolumeWithMuteMaxValue = 16;

		public double Value { get; private set; }

		public DeviceVolume(double value) : this()
		{
			Value = value;
		}

		/// <summary>
		/// The type must match exactly, so a boxed int or double holding the same number is not
		/// equal.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj == null || obj.GetType() != typeof(DeviceVolume))
			{
				return false;
			}

			var oth = (DeviceVolume)obj;
			return this.Value.Equals(oth.Value);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		public static implicit operator int(DeviceVolume settings)
		{
			// Truncates, so 7.6 becomes 7.
			return (int)settings.Value;
		}

		public static implicit operator DeviceVolume(int volume)
		{
			return new DeviceVolumeBuilder().WithValue(volume).Build();
		}

		/// <summary>
		/// Both bounds are exclusive: with thresholds 0.5 and 1, a volume of 0.75 passes, but 0.5
		/// and 1.0 fail.
		/// </summary>
		public static bool IsDeviceVolumeInDesiredRange(double deviceVolume, double volumMinThreshold, double volumMaxThreshold)
		{
			var fulfillMinLimit = DeviceVolumeFulfillMinLimit(deviceVolume, volumMinThreshold);
			var fulfillMaxLimit = DeviceVolumeFulfillMaxLimit(deviceVolume, volumMaxThreshold);
			return fulfillMinLimit && fulfillMaxLimit;
		}

		public static bool DeviceVolumeFulfillMaxLimit(double deviceVolume, double volumMaxThreshold)
		{
			return deviceVolume < volumMaxThreshold;
		}

		public static bool DeviceVolumeFulfillMinLimit(double deviceVolume, double volumMinThreshold)
		{
			// Strictly greater, so a volume equal to the threshold fails.
			return deviceVolume > volumMinThreshold;
		}
	}
}
