/*
 * Struct builder that holds an integer zoom level and wraps it in a DeviceZoom.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
	public struct DeviceZoomBuilder
	{
		private int _value;

		public DeviceZoom Build()
		{
			return new DeviceZoom(_value);
		}

		public DeviceZoomBuilder WithValue(int value)
		{
			_value = value;
			return this;
		}
	}
}
