/*
 * Struct builder that holds a single tinnitus value and wraps it in a DeviceTinnitus when Build is
 * called.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
	public struct DeviceTinnitusBuilder
	{
		private double _value;

		public DeviceTinnitus Build()
		{
			return new DeviceTinnitus(_value);
		}

		public DeviceTinnitusBuilder WithValue(double value)
		{
			_value = value;
			return this;
		}
	}
}
