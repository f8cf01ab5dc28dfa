/*
 * Performs an async login and synchronous checks on offline access, token existence, token expiry
 * and cached journey validity.
 */
namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using GalneNix.Models;

    public interface IUserService
    {
        Task<LoginResult> LoginAsync();

        bool CanAccessOffline();

        bool IsAccessTokenExpired();

        bool IsCachedJourneyDataValid();

        bool AccessTokenExists();
    }
}
