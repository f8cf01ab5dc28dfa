/*
 * Copies a DeviceSelection's PersistentConfiguration flag into a new DeviceDeviceSelection through
 * its builder.
 */
using GalneNix.Models;
using GalneNix.Builder;

namespace GalneNix.Factories
{
	public struct DeviceSelectionFactory
	{
		public DeviceDeviceSelection FromDeviceSelection(DeviceSelection selection)
		{
			return new DeviceDeviceSelectionBuilder()
				.WithPersistentConfiguration(selection.PersistentConfiguration)
				.Build();
		}
	}
}
