/*
 * Wraps a nullable int id; default(DevicePresetId) has a null Value.
 */
namespace GalneNix.Models
{
	public struct DevicePresetId
	{
		public int? Value { get; private set; }

		public DevicePresetId(int? value) : this()
		{
			Value = value;
		}
	}
}
