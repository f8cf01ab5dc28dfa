/*
 * Contract for registering with and connecting to the cloud hub, forwarding push notifications,
 * exposing the confirmed session and cleaning up.
 */
using System;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
	public interface ICloudConnectionService
	{
		Task<bool> RegisterAndConnectToHub(CloudProgrammerOptions options,Func<string, int, Task<ConfirmationResult>> onCxxConfirmationRequest);

		void PushReceived(PushNotificatonContent content);

		/// <summary>
		/// Nullable, so the absence of a confirmed session can be represented.
		/// </summary>
		Guid? CurrentConfirmedSession { get; }

		void Cleanup();
	}
}
