/*
 * Registers the device with Pushy. On success it stores the returned token through
 * DeviceTokenHelper; on failure it logs the error message instead.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Util;
using GalneNix.Services;
using ME.Pushy.Sdk;
using ME.Pushy.Sdk.Util.Exceptions;

namespace GalneNix.Droid
{
    public class PushyRegistrationService
    {
        public async Task RegisterForPushNotifications()
        {
            var result = await RegisterForPushNotificationsAsync();

            if (result.Error != null)
            {
                Log.Error("Pushy", "Registration failed: " + result.Error.Message);
            }
            else
            {
                Log.Debug("Pushy", "Device token: " + result.DeviceToken);
                DeviceTokenHelper.StoreGCMToken(result.DeviceToken);
            }
        }

        private async Task<PushyRegistrationResult> RegisterForPushNotificationsAsync()
        {
            var result = new PushyRegistrationResult();

            // Pushy.Register runs on a thread-pool thread. Only PushyException is captured into
            // the result, so any other exception surfaces through the await.
            await Task.Run(() =>
            {
                try
                {
                    result.DeviceToken =Pushy.Register(Application.Context);
                }
                catch (PushyException ex)
                {
                    result.Error = ex;
                }
            });

            return result;
        }
    }
}
