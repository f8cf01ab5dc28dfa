/*
 * Wraps a volume as a double on a 0 to 15 slider range, with value equality and implicit
 * conversions to and from int. Separate static helpers test a raw volume against a lower and an
 * upper threshold. DeviceVolumeMinThreshold and DeviceVolumeMaxThreshold supply those limits.
 */
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
    public struct DeviceVolume
    {
        public const int VolumeMinValue = 0;
        public const double DeviceVolumeMinThreshold = 0.49;
        public const double DeviceVolumeMaxThreshold = 1.0;
        public const int VolumeMaxValue = 15;
        /// <summary>
        /// (15 - 0) / 2 uses integer division, so the middle value is 7, not 7.5.
        /// </summary>
        public static readonly int VolumeMiddleValue = (VolumeMaxValue - VolumeMinValue) / 2;
        
        public double Value { get; private set; }

        public DeviceVolume(double value) : this()
        {
            Value = value;
        }
        
        public override bool Equals(object obj)
        {
            // The exact-type check rejects boxed values of other types, such as an int, even
            // though int converts implicitly to DeviceVolume.
            if (obj == null || obj.GetType() != typeof(DeviceVolume))
            {
                return false;
            }

            var other = (DeviceVolume)obj;

            return Value.Equals(other.Value);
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
            // Truncates toward zero: 7.9 becomes 7.
            return (int)settings.Value;
        }

        public static implicit operator DeviceVolume(int volume)
        {
            return new DeviceVolumeBuilder().WithValue(volume).Build();
        }

        /// <summary>
        /// Both bounds are exclusive. With 0.49 and 1.0, a volume of 0.5 passes while 0.49 and 1.0
        /// both fail.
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
            return deviceVolume > volumMinThreshold;
        }
    }
}
