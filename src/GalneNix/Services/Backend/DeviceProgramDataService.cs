/*
 * Loads programs from the backend through the URL and model services, in the same way as the
 * preset service. It also builds a default selected program locally.
 */
using Telravio.Core.Logging;
using GalneNix.Builder;
using GalneNix.Models.Backend;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Services.Backend
{
    public class DeviceProgramDataService : IDeviceProgramDataService<Program>
    {
        #region Fields

        private readonly IBackendUrlService _backendUrlService;
        private readonly IModelBackendService _modelBackendService;

        #endregion Fields

        #region Constructors

        public DeviceProgramDataService(IBackendUrlService backendUrlService,
            IModelBackendService modelBackendService)
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// A null response is logged and becomes an empty list. Otherwise ListOfPrograms is
        /// returned unchanged, and it may be null or empty.
        /// </summary>
        public async Task<IEnumerable<Program>> GetProgramsAsync()
        {
            var programUrl = _backendUrlService.HearingDeviceProgram;
            var programLightBackend =
                await _modelBackendService.GetModelObject<Programs>(programUrl, false);
            if (programLightBackend == null)
            {
                Log.Error("Got not program");
                return new List<Program>();
            }
            return programLightBackend.ListOfPrograms;
        }

        /// <summary>
        /// Makes no backend call and ignores the loaded programs. Each call returns a new Program
        /// from ProgramBuilder with that builder's default values.
        /// </summary>
        public Program GetSelectedProgram()
        {
            return new ProgramBuilder().Build();
        }

        #endregion Public Methods
    }    
}
