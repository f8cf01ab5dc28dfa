/*
 * String-backed direction with implicit conversions both ways: strings come in through
 * DeviceDirectionBuilder, and the struct goes out as its raw Value.
 */
using GalneNix.Builder;

namespace GalneNix.Models
{
	public struct DeviceDirection
	{
		public const string SLNFFront = "FRONT";
		public const string SLNFBack = "BACK";
		public const string SLNFRight = "RIGHT";
		public const string SLNFLeft = "LEFT";
		/// <summary>
		/// Auto is null, while DirectionUnset is a non-null constant, so string comparison keeps
		/// the two apart.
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
