/*
 * Collects the three services that the DeviceProgramForProgramFactory constructor needs and
 * creates the factory in Build.
 */
using GalneNix.Factories;
using GalneNix.Services;

namespace GalneNix.Builder
{
    /// <summary>
    /// Being a struct, each With method changes the value it is called on and returns a copy; in a
    /// chain every call acts on the previous call's copy, so the services reach Build only when
    /// Build ends that chain or the chain's result is assigned back.
    /// </summary>
    public struct DeviceProgramForProgramFactoryBuilder
    {
        private ILocalizationService _localizationService;
        private IHearingDeviceService _deviceSelectionService;
        private ISettingsInteractionDataService _settingsInteractionDataService;

        public DeviceProgramForProgramFactory Build()
        {
            return new DeviceProgramForProgramFactory(_localizationService, _deviceSelectionService, _settingsInteractionDataService);
        }

        public DeviceProgramForProgramFactoryBuilder WithLocalizationService(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            return this;
        }

        public DeviceProgramForProgramFactoryBuilder WithDeviceSelectionService(IHearingDeviceService deviceSelectionService)
        {
            _deviceSelectionService = deviceSelectionService;
            return this;
        }

        public DeviceProgramForProgramFactoryBuilder WithSettingsInteractionDataService(ISettingsInteractionDataService settingsInteractionDataService)
        {
            _settingsInteractionDataService = settingsInteractionDataService;
            return this;
        }
    }
}
