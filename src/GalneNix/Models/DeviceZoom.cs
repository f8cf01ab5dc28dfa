/*
 * Integer zoom level with implicit conversions both ways; ints come in through DeviceZoomBuilder.
 */
namespace GalneNix.Models
{
	using GalneNix.Builder;

	public struct DeviceZoom
	{
		/// <summary>
		/// Each FrontNN equals NN minus 1, so Front01 is 0 and Front11 is 10; -1 marks no zoom.
		/// </summary>
		public const int
			ZoomNotSet = -1,
			Front01 = 0,
			Front02 = 1,
			Front03 = 2,
			Front04 = 3,
			Front05 = 4,
			Front06 = 5,
			Front07 = 6,
			Front08 = 7,
			Front09 = 8,
			Front10 = 9,
			Front11 = 10;

		public int Value { get; private set; }

		public DeviceZoom(int value) : this()
		{
			Value = value;
		}

		public static implicit operator DeviceZoom(int value)
		{
			return new DeviceZoomBuilder().WithValue(value).Build();
		}

		public static implicit operator int(DeviceZoom zoom)
		{
			return zoom.Value;
		}
	}
}
