/*
 * Maps programs between a backend type and DeviceProgram, asynchronously in one direction and
 * synchronously in the other.
 */
using System.Threading.Tasks;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Factories
{
    public interface IDeviceProgramFactory<TBackendProgram>
    {
        Task<DeviceProgram> GetFromAsync(TBackendProgram backendProgram);

        TBackendProgram GetFrom(DeviceProgram deviceProgram);
    }
}
