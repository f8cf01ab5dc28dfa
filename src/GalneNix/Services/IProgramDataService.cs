using Telravio.Core.Patterns;
using GalneNix.Enums;

namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Device program data from cache, online, or a configuration file.
    /// </summary>
    public interface IProgramDataService
    {
        /// <summary>
        /// Gets data for device programs.
        /// </summary>
        /// <returns>The cached or new program data.</returns>
        Task<ProgramData> GetProgramDataAsync();

        /// <summary>
        /// Gets data for device programs online only.
        /// </summary>
        /// <returns>The new online program data.</returns>
        Task<ProgramData> GetProgramDataOnlineAsync();

        /// <summary>
        /// Loads program data from a bundled configuration file rather than from the backend.
        /// </summary>
        Task<ProgramData> GetProgramDataFromConfigFile();

        /// <summary>
        /// Marks the program accepted; UpdateLocalProgramCache refreshes the cached copy.
        /// </summary>
        Task UpdateProgramAsAcceptedAsync(DeviceProgram deviceProgram);

        /// <summary>
        /// Resolves a single program from its link.
        /// </summary>
        Task<DeviceProgram> GetProgramAsync(string programLink);

        Task UpdateLocalProgramCache(DeviceProgram updatedProgram);
    }
}
