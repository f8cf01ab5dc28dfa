/*
 * Wraps a direction string in a struct that converts implicitly to and from string. It has named
 * constants for four fixed directions, automatic mode and an unset state.
 */
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
    public struct DeviceDirection
    {
       public const string SLNFFront = "FRONT";
       public const string SLNFBack = "BACK";
       public const string SLNFRight = "RIGHT";
       public const string SLNFLeft = "LEFT";
       /// <summary>
       /// Automatic mode is null, which is also the Value of default(DeviceDirection). The unset
       /// state is the empty string, so the two are distinct.
       /// </summary>
       public const string SLNFAuto = null;
       public const string DirectionUnset = "";

        public string Value { get; private set; }

        public DeviceDirection(string value) : this()
        {
            Value = value;
        }

        public static implicit operator DeviceDirection(string value)
        {
            return new DeviceDirectionBuilder().WithValue(value).Build();
        }

        public static implicit operator string(DeviceDirection direction)
        {
            return direction.Value;
        }
    }
}
