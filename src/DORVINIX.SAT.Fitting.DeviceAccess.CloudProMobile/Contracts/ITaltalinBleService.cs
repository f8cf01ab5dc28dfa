/*
 * BLE contract that reads which side a hearing aid is configured for and its signal strength.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
	public interface ITaltalinBleService
	{
		Task<Side> DetectHiSideConfig(IDevice device);

		Task<int> GetRssiOfDevice(IDevice device);
	}
}
