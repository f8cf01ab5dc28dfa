/*
 * Public contract of the cloud programmer: set options, set up the cloud connection with a
 * confirmation callback and an operating-system version supplier, forward push notifications, stop
 * the service, and raise log messages through an event.
 */
using System;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices
{
	public interface ICloudProgrammerService
	{
		/// <summary>
		/// Callers get an obsolete warning. The version supplier is optional here but is a required
		/// parameter of SetupCloudConnectionAsync.
		/// </summary>
		[Obsolete("Do not use, will be triggered by Connexx!")]
		Task<bool> SetupHearingAidConnectionAsync(Func<Tuple<AppOperatingSystem, int>> onGetOperatingSystemVersionRequest = null);

		Task<bool> SetupCloudConnectionAsync(Func<string, int, Task<ConfirmationResult>> onCxxConfirmationRequest, Func<Tuple<AppOperatingSystem, int>> onGetOperatingSystemVersionRequest);

		Task StopProgrammerServiceAsync();

		void PushReceived(PushNotificatonContent content);

		event EventHandler<LogMessage> OnCloudProgrammerEvent;

		void SetOptions(CloudProgrammerOptions options);
	}
}
