/*
 * Static entry points that hand platform push tokens to the registered
 * IDeviceTokenRegisterService. Each method resolves the service from a short-lived lifetime scope
 * of the app container. An exception from the save call is logged rather than rethrown, so a
 * failing save does not reach the caller.
 */
using Autofac;
using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class DeviceTokenHelper
	{
		#region Statics

		/// <summary>
		/// Uses SaveDeviceToken; StoreVOIPToken differs only in calling SaveVoIPDeviceToken.
		/// </summary>
		public static void StoreGCMToken(string token)
		{
			IDeviceTokenRegisterService registerService;
			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
                registerService = scope.Resolve<IDeviceTokenRegisterService>();
			}

			if (registerService != null)
			{
				try
				{
					registerService.SaveDeviceToken(token);
				}
				catch (System.Exception exception)
				{
					Log.Exception(exception);
				}
			}
		}

        public static void StoreVOIPToken(string token)
        {
            IDeviceTokenRegisterService registerService;
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                registerService = scope.Resolve<IDeviceTokenRegisterService>();
            }

            if (registerService != null)
            {
                try
                {
                    registerService.SaveVoIPDeviceToken(token);
                }
                catch (System.Exception exception)
                {
                    Log.Exception(exception);
                }
            }

		}

		#endregion
	}
}
