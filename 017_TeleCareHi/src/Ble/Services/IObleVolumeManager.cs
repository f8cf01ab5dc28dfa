using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Ble.Services
{
    public interface IObleVolumeManager
    {
        /// <summary>
        /// Returns raw volume bytes per side without decoding them.
        /// </summary>
        Task<Dictionary<EnumSide, byte[]>> ReadObleVolume();

        Task<bool> RegisterObleVolume(IDevice hi);

        void UnRegisterObleVolume(IDevice hi);
    }
}
