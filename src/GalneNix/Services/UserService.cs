/*
 * Logs a user in with persisted credentials and reports the access-token and offline-journey
 * state. LoginAsync reads the credential dictionary and needs non-empty "UserName" and
 * "UserPassword" values before calling the auth backend. A BackendException or WebException
 * becomes a failed LoginResult carrying the exception message. A backend call that succeeds still
 * fails when the access-token expiration held by the user data service has passed. Offline access
 * depends only on whether the cached journey has an Id.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

using Telravio.Core.Logging;

using GalneNix.Models;
using GalneNix.Builder;
using GalneNix.Exceptions;

namespace GalneNix.Services
{
    public class UserService : IUserService
    {
        private readonly ICredentialService _credentialService;
        private readonly IAuthBackendService _authBackendService;
        private readonly IUserDataBackendService _userDataBackendService;
        private readonly IJourneyLocalDataService _journeyLocalDataService;

        public UserService(ICredentialService credentialService, IAuthBackendService authBackendService,
            IUserDataBackendService userDataBackendService, IJourneyLocalDataService journeyLocalDataService)
        {
            this._credentialService = credentialService;
            this._authBackendService = authBackendService;
            this._userDataBackendService = userDataBackendService;
            this._journeyLocalDataService = journeyLocalDataService;
        }

        /// <summary>
        /// Function for logging in a user with the persisted credentials
        /// </summary>
        /// <value>The async task with the result</value>
        public async Task<LoginResult> LoginAsync()
        {
            Dictionary<string, string> credentialsDictionary = _credentialService.GetCredentials();

            // A null dictionary gives a logged failure result without contacting the backend.
            if (credentialsDictionary == null)
                return HandleCredentialsNull();

            var username = GetUsername(credentialsDictionary);
            var password = GetPassword(credentialsDictionary);

            // A missing key reads as null, so an absent value and an empty string are rejected
            // alike.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return new LoginResultBuilder()
                    .WithSuccess(false)
                    .WithReason("Username or password not set")
                    .Build();


            LoginResult loginResult = await TryLoginAsync(username, password);

            return loginResult;
        }

        public bool CanAccessOffline()
        {
            return IsCachedJourneyDataValid();
        }

        public bool AccessTokenExists()
        {
            var accessToken = _userDataBackendService.AccessTokenExpirationDate;
            return accessToken.HasValue;
        }

        /// <summary>
        /// A token with no expiration date counts as not expired, so this returns false whenever
        /// AccessTokenExists is false.
        /// </summary>
        public bool IsAccessTokenExpired()
        {
            var accessToken = _userDataBackendService.AccessTokenExpirationDate;

            if (!accessToken.HasValue)
                return false;

            var accessTokenUtc = accessToken.Value.ToUniversalTime();
            // Both sides are compared in UTC, and an expiration whose Kind is Unspecified is
            // treated as local time. For example, an expiry at 10:00 UTC checked at 10:01 UTC
            // counts as expired.
            var currentTimeUtc = System.DateTime.Now.ToUniversalTime();

            return accessTokenUtc < currentTimeUtc;
        }

        public bool IsCachedJourneyDataValid()
        {
            var journey = _journeyLocalDataService.DataItem;

            // A cached journey without an Id counts as invalid, which also denies offline access.
            return journey != null && journey.Id.HasValue;
        }

        private static LoginResult HandleCredentialsNull()
        {
            Log.Error("Got invalid credentials (null), cannot login");

            return new LoginResultBuilder()
                .WithSuccess(false)
                .WithReason("Got invalid credentials (null), cannot login")
                .Build();
        }

        private static string GetUsername(IReadOnlyDictionary<string, string> credentialsDictionary)
        {
            // Returns null for a missing key, which LoginAsync then rejects.
            return credentialsDictionary.ContainsKey("UserName") ? credentialsDictionary["UserName"] : null;
        }

        private static string GetPassword(IReadOnlyDictionary<string, string> credentialsDictionary)
        {
            return credentialsDictionary.ContainsKey("UserPassword") ? credentialsDictionary["UserPassword"] : null;
        }

        private async Task<LoginResult> TryLoginAsync(string username, string password)
        {
            string reason = string.Empty;
            bool success = true;

            // Only these two exception types become failed results; any other exception propagates
            // out of LoginAsync.
            try
            {
                await _authBackendService.Login(username, password);
            }
            catch (BackendException ex)
            {
                success = false;
                reason = ex.Message;
                Log.Exception(ex);
            }
            catch (WebException ex)
            {
                success = false;
                reason = ex.Message;
                Log.Exception(ex);
            }


            // The expiration is checked only after a successful login call, using the date the
            // user data service holds at that point.
            if (success)
            {
                success = !this.IsAccessTokenExpired();

                reason = success ? string.Empty : "Access token expired!";
            }

            return new LoginResultBuilder()
                .WithSuccess(success)
                .WithReason(reason)
                .Build();
        }
    }
}
