/*
 * Builds the backend payload type used to send a DevicePreset.
 */
namespace GalneNix.Factories
{
    public interface IDevicePresetSendFactory<TBackendPresetSend>
    {
        TBackendPresetSend GetSendFrom(Models.DevicePreset devicePreset);
    }
}
