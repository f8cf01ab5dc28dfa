/*
 * Holds only whether a device selection is persistent, set at construction.
 */
namespace GalneNix.Models
{
	public struct DeviceDeviceSelection
	{
		public bool IsPersistentConfiguration { get; private set; }

		public DeviceDeviceSelection(bool isPersistent) : this()
		{
			IsPersistentConfiguration = isPersistent;
		}
	}
}
