/*
 * Supplies the device programs and, asynchronously, the one that is currently selected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public interface IDeviceProgramService
    {
        Task<IEnumerable<DeviceProgram>> GetProgramsAsync();

        Task<DeviceProgram> GetSelectedProgram();
    }
}
