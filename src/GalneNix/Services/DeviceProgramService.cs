/*
 * Converts backend programs of a generic type into DeviceProgram models through a factory, both
 * for the full program list and for the currently selected program.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Factories;
using GalneNix.Models;

namespace GalneNix.Services
{
    public class DeviceProgramService<TBackendProgram> : IDeviceProgramService
    {
        private readonly IDeviceProgramDataService<TBackendProgram> _deviceProgramDataService;
        private readonly IDeviceProgramFactory<TBackendProgram> _deviceDeviceProgramFactory;

        public DeviceProgramService(IDeviceProgramDataService<TBackendProgram> deviceProgramDataService, 
            IDeviceProgramFactory<TBackendProgram> deviceDeviceProgramFactory)
        {
            _deviceProgramDataService = deviceProgramDataService;
            _deviceDeviceProgramFactory = deviceDeviceProgramFactory;
        }

        public async Task<IEnumerable<DeviceProgram>> GetProgramsAsync()
        {
            var programs = await _deviceProgramDataService.GetProgramsAsync();
            // Because a HashSet is used, converted programs that compare equal are kept once, and
            // a null backend result gives an empty set.
            var devicePrograms = new HashSet<DeviceProgram>();
            if (programs == null)
            {
                return devicePrograms;
            }
            
            foreach (var backendProgram in programs)
            {
                var deviceProgram = await _deviceDeviceProgramFactory.GetFromAsync(backendProgram);
                devicePrograms.Add(deviceProgram);
            }
            return devicePrograms;
        }

        public async Task<DeviceProgram> GetSelectedProgram()
        {
            // The selected program is read synchronously from the data service; only its
            // conversion through the factory is awaited.
            var backendSelectedProgram = _deviceProgramDataService.GetSelectedProgram();
            return await _deviceDeviceProgramFactory.GetFromAsync(backendSelectedProgram);
        }
    }
}
