/*
 * Exposes the "connectedToHCP" flag from the local value store as a bool, and reads a missing
 * value as false.
 */
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class UserStorageService : IUserStorageService
    {
        ILocalValueStoreService _localValueStore;

        public UserStorageService(ILocalValueStoreService localValueStore)
        {
            _localValueStore = localValueStore;
        }

        public bool IsConnectedToHCP
        {
            get
            {
                var isConnectedToHCP = _localValueStore.ReadBoolValue("connectedToHCP");

                return (isConnectedToHCP ?? false);
            }
            set
            {
                _localValueStore.StoreBoolValue("connectedToHCP", value);
            }
        }
    }
}
