/*
 * Generates passwords and saves or returns user credentials as a string dictionary.
 */
using System.Collections.Generic;

namespace GalneNix.Services
{
    public interface ICredentialService
    {
        string GeneratePassword();

        Dictionary<string, string> GetCredentials();

        void SaveCredentials(string userId, string password);
    }
}
