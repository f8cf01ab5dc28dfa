/*
 * Loads device programs from a backend data service and turns each into a DeviceProgram through a
 * program factory. The backend's currently selected program is converted the same way.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TeleCare.Hi.Factories;
using TeleCare.Hi.Models;
using GalneNix.Device.Services;

namespace TeleCare.Hi.Services
{
    public class DeviceProgramService<TBackendProgram> : IDeviceProgramService
    {
        private readonly IDeviceProgramDataService<TBackendProgram> _deviceProgramDataService;
        private readonly IDeviceProgramFactory<TBackendProgram> _deviceDeviceProgramFactory;

        public DeviceProgramService(
            IDeviceProgramDataService<TBackendProgram> deviceProgramDataService,
            IDeviceProgramFactory<TBackendProgram> deviceDeviceProgramFactory)
        {
            _deviceProgramDataService = deviceProgramDataService;
            _deviceDeviceProgramFactory = deviceDeviceProgramFactory;
        }

        /// <summary>
        ///     Get the programs of the device
        /// </summary>
        /// <returns>The programs async.</returns>
        public async Task<IEnumerable<DeviceProgram>> GetProgramsAsync()
        {
            // Programs are gathered in a HashSet, so programs that DeviceProgram equality treats
            // as equal appear only once. The iteration order of a HashSet is not guaranteed to
            // follow the backend order.
            var devicePrograms = new HashSet<DeviceProgram>();

            var backendPrograms = await _deviceProgramDataService.GetProgramsAsync();

            // A null backend result gives an empty set instead of null.
            if (backendPrograms == null)
            {
                return devicePrograms;
            }

            foreach (TBackendProgram backendProgram in backendPrograms)
            {
                DeviceProgram devicePrograme = await _deviceDeviceProgramFactory.GetFromAsync(backendProgram);
                devicePrograms.Add(devicePrograme);
            }

            return devicePrograms;
        }

        /// <summary>
        ///     Get the selected program.
        /// </summary>
        /// <returns>The selected program.</returns>
        public async Task<DeviceProgram> GetSelectedProgram()
        {
            // The selected program is read synchronously from the data service; only the factory
            // conversion is awaited.
            TBackendProgram backendProgram = _deviceProgramDataService.GetSelectedProgram();
            DeviceProgram devicePrograme = await _deviceDeviceProgramFactory.GetFromAsync(backendProgram);
            return devicePrograme;
        }
    }
}
