/*
 * Turns a DevicePreset into the backend type used when sending it.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Factories
{
	public interface IDevicePresetSendFactory<out TBackendPresetSend>
	{
		TBackendPresetSend GetSendFrom(DevicePreset devicePreset);
	}
}
