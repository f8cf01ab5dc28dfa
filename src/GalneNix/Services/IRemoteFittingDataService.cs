/*
 * Holds the current FittingData, which can be set from a base model, a program or a preset, and
 * offers a FittingDataChanged event. It also exposes default DeviceSettings, a reset by ApiLink
 * and the current settings.
 */
namespace GalneNix.Services
{
    using System;
    using GalneNix.Models;
    using GalneNix.Services.Data;

    public interface IRemoteFittingDataService
    {
        event EventHandler<FittingData> FittingDataChanged;

        FittingData RemoteFittingData { get; }

        void SetRemoteFittingData(BaseModel fittingObject);

        void SetRemoteFittingData(DeviceProgram deviceProgram);

        void SetRemoteFittingData(DevicePreset devicePreset);

        void ResetValuesToDefaults(ApiLink selectedName);

        DeviceSettings DefaultDeviceSettings { get; }

        void UpdateLocalsForReset();

        DeviceSettings GetCurrentSettingData();
    }
}
