/*
 * Holds the current session's user data. The access token and its expiry are persisted in the
 * local value store, while the current user and the messaging identifiers live only in memory.
 * Login code writes the token and computes the expiry from a lifetime given in seconds.
 * CurrentUsername falls back to the username stored under Constants.UserDataKey when no user
 * object is loaded.
 */
using System;

using GalneNix.Models;
using System.Net;

using GalneNix.Exceptions;

namespace GalneNix.Services
{
    public class UserDataBackendService : IUserDataBackendService
    {
        #region Keys

        public const string AccessTokenKey = "AccessTokenKey";
        #endregion

        #region HTTP Constants

        private const HttpStatusCode GetUserDataLoginExpired = HttpStatusCode.Unauthorized;
        private const int GetUserDataInvalidBackendVersion = 604;
        #endregion

        #region Private members

        private readonly IBackendUrlService _backendUrlProviderService;
        private readonly IBackendService _backendService;
        private readonly ISerializationService _serializationService;
        private readonly ILocalValueStoreService _localValueStoreService;

        #endregion

        #region Public Methods

        public UserDataBackendService(IBackendService backendService,
            IBackendUrlService backendUrlService,            
            ISerializationService serializationService, 
            ILocalValueStoreService localValueStoreService)
        {
            _backendUrlProviderService = backendUrlService;
            _backendService = backendService;
            _serializationService = serializationService;
            _localValueStoreService = localValueStoreService;
        }

        #endregion

        #region Generally use: Active Values and Parsed Values


        public string AccessToken
        {
            get
            {
                return _localValueStoreService.ReadStringValue(AccessTokenKey);
            }
            set
            {
                _localValueStoreService.StoreStringValue(AccessTokenKey, value);
            }
        }

        
        public DateTime? AccessTokenExpirationDate
        {
            get
            {
                return _localValueStoreService.ReadDateTimeValue("AccessTokenExpirationDate");
            }
            // A null assignment is ignored, so the previously stored expiry remains rather than
            // being cleared.
            set
            {
                if (value.HasValue)
                {
                    _localValueStoreService.StoreDateTimeValue("AccessTokenExpirationDate", value.Value);
                }
            }
        }

        /// <summary>
        /// The expiry is the current UTC time plus the given seconds; for example, 3600 stores a
        /// time one hour ahead. A negative value stores a time already in the past.
        /// </summary>
        public void SetAccessTokenExpirationDateFromSeconds(int seconds)
        {
            var now = DateTime.Now.ToUniversalTime();
            now = now.AddSeconds(seconds);
            AccessTokenExpirationDate = now;
        }

        public string MessagingRegistrationId { get; set; }

        public string DeviceSettingSubscriptionId { get; set; }

        public User CurrentUser { get; set; }



        /// <summary>
        /// Falls back to the stored key only when CurrentUser is null. A loaded user with a null
        /// Username returns null without consulting the store.
        /// </summary>
        public string CurrentUsername
        {
            get
            {
                if (CurrentUser == null)
                {
                    return _localValueStoreService.ReadStringValue(Constants.UserDataKey);
                }

                return CurrentUser.Username;
            }
        }

        #endregion
    }
}
