/*
 * Contract for programming a hearing aid over BLE: set up for a device, exchange frames, leave
 * programming mode and shut down.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
	public interface ITaltalinProgrammingService
	{
        Task<bool> InitProgrammingService(IDevice device);

		Task IicSendFrame(byte[] request, byte[] answer);

		Task ShutdownAndCleanup();

		Task StopProgrammingMode();
	}
}
