/*
 * Persists a Programs data item in local storage through the AbstractDataService base. It supplies
 * only the storage file name and an empty update-notification hook.
 */
using GalneNix.Models;
using GalneNix.Models.Backend;

namespace GalneNix.Services
{
    public class DeviceProgramLocalDataService : AbstractDataService<Programs>, IDeviceProgramLocalDataService
    {
        private readonly ILocalizationService _localizationService;
        private readonly IHearingDeviceService _deviceSelectionService;

        public DeviceProgramLocalDataService(ILocalDataStorageService localDataStorageService,
            ILocalizationService localizationService, IHearingDeviceService deviceSelectionService) 
            : base(localDataStorageService)
        {
            _localizationService = localizationService;
            _deviceSelectionService = deviceSelectionService;
        }

        /// <summary>
        /// Empty body, so changes to the programs raise no update message from this service.
        /// </summary>
        protected override void SendUpdatedMessage()
        {
        }

        protected override LocalStorageFileName LocalStorageFileName
        {
            // File name the base class is given for this data item's local storage.
            get { return "programs3.json"; }
        }
    }
}
