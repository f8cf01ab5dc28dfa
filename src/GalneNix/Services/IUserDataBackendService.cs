/*
 * Holds the current user, the access token with its expiry, and the messaging and device-setting
 * subscription IDs. The expiry can also be set from a count of seconds.
 */
namespace GalneNix.Services
{
    using System;
    using GalneNix.Models;

    public interface IUserDataBackendService
    {
        User CurrentUser { get; set; }

        string CurrentUsername { get; }

        string AccessToken { get; set; }

        DateTime? AccessTokenExpirationDate { get; set; }

        string MessagingRegistrationId { get; set; }

        string DeviceSettingSubscriptionId { get; set; }

        void SetAccessTokenExpirationDateFromSeconds(int seconds);
    }
}
