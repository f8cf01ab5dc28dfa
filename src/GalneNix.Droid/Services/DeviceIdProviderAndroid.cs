using System;
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// This installation's id: made once and kept in the default SharedPreferences, so it stays the same for the life
    /// of the installation.
    /// </summary>
    public class DeviceIdProviderAndroid : IDeviceIdProvider
    {
        private const string DeviceIdKey = "GalneNix.Droid.DeviceId";

        private static readonly object Lock = new object();

        private readonly ILocalValueStoreService _localValueStoreService;

        public DeviceIdProviderAndroid(ILocalValueStoreService localValueStoreService)
        {
            _localValueStoreService = localValueStoreService;
        }

        public DeviceId DeviceId
        {
            get
            {
                lock (Lock)
                {
                    Guid id;
                    if (!Guid.TryParse(_localValueStoreService.ReadStringValue(DeviceIdKey), out id))
                    {
                        id = Guid.NewGuid();
                        _localValueStoreService.StoreStringValue(DeviceIdKey, id.ToString());
                    }
                    return new DeviceId(id);
                }
            }
        }
    }
}
