using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    /// <summary>
    /// Class maintains instances of both Left and Right HI
    /// that has been paired with address book.
    /// </summary>
    public class PairedHis
    {
        /// <summary>
        /// Characteristics are cached per ear and keyed by characteristic UUID string, so the same
        /// UUID can be held once for each side.
        /// </summary>
        private readonly IDictionary<string, ICharacteristic> _leftCharacteristics = new Dictionary<string, ICharacteristic>(); 
        private readonly IDictionary<string, ICharacteristic> _rightCharacteristics = new Dictionary<string, ICharacteristic>(); 

        /// <summary>
        /// Bluetooth HI device instance of Left HI
        /// </summary>
        public IDevice LeftHi { get; set; }

        /// <summary>
        /// Bluetooth HI device instance of Right HI
        /// </summary>
        public IDevice RightHi { get; set; }

        /// <summary>
        /// Method that sets HI device object for left/right hi
        /// </summary>
        /// <param name="earSide"> side of HI</param>
        /// <param name="hiDevice">IDevice object of HI</param>
        public void SetHi(EnumEarSide earSide, IDevice hiDevice)
        {
            // Any other side value, including Both, is ignored and neither device changes.
            if (earSide == EnumEarSide.Left)
            {
                LeftHi = hiDevice;
            }
            else if (EnumEarSide.Right == earSide)
            {
                RightHi = hiDevice;
            }
        }

        /// <summary>
        /// Returns HI device based on Left/Right side
        /// </summary>
        /// <param name="earSide">side of HI</param>
        /// <returns>HI device of the given side, or null</returns>
        public IDevice GetHi(EnumEarSide earSide)
        {
            // Only Left and Right map to a single device; Both and any other value return null.
            if (earSide == EnumEarSide.Left)
            {
                return LeftHi;
            }
            if (EnumEarSide.Right == earSide)
            {
                return RightHi;
            }
            return null;
        }

        /// <summary>
        /// Returns HI device based on Left/Right/Both side
        /// </summary>
        /// <param name="earSide">side of HI</param>
        /// <returns>list of HI Devices</returns>
        public IList<IDevice> GetList(EnumEarSide earSide)
        {
            // The result is always a new list, empty when no device is set for the requested side,
            // so callers need not check for null.
            IList < IDevice > devicesList = new List<IDevice>();
            // For Both, the left device always comes before the right one when both are set.
            if (EnumEarSide.Both == earSide)
            {
                if (LeftHi != null)
                {
                    devicesList.Add(LeftHi);
                }
                if (RightHi != null)
                {
                    devicesList.Add(RightHi);
                }
            }
            else if (earSide == EnumEarSide.Left)
            {
                if (LeftHi != null)
                {
                    devicesList.Add(LeftHi);
                }
            }
            else if (EnumEarSide.Right == earSide)
            {
                if (RightHi != null)
                {
                    devicesList.Add(RightHi);
                }
            }

            return devicesList;
        }
       
        /// <summary>
        /// Returns HI device list of HI connected
        /// </summary>
        /// <returns>list of HI Devices</returns>
        public IList<IDevice> GetList()
        {
            // The list holds left then right and skips any side that is unset, so it can have
            // zero, one or two entries.
            IList<IDevice> devicesList = new List<IDevice>();
            if (LeftHi != null)
            {
                devicesList.Add(LeftHi);
            }
            if (RightHi != null)
            {
                devicesList.Add(RightHi);
            }

            return devicesList;
        }

        /// <summary>
        /// Reset the paired HI devices
        /// </summary>
        public void ResetHis()
        {
            // Only the device references are cleared; cached characteristics stay until
            // ClearCharacteristics is called.
            LeftHi = null;
            RightHi = null;
        }

        /// <summary>
        /// Returns the master HI: the right HI if set, otherwise the left HI.
        /// </summary>
        /// <returns>master HI device, or null</returns>
        public IDevice GetMasterHi()
        {
            // The right device takes priority; the left one is used only when no right device is
            // set.
            return RightHi ?? LeftHi;
        }

        /// <summary>
        /// Returns characteristic for the given HI and UUID.
        /// </summary>
        /// <param name="hiDevice">HI device</param>
        /// <param name="characteristicsId">UUID of the characteristic</param>
        /// <returns>stored characteristic, or null</returns>
        public ICharacteristic GetCharacteristic(IDevice hiDevice, string characteristicsId)
        {
            ICharacteristic characValue = null;

            // The device is matched by Id rather than by reference, so a different IDevice
            // instance for the same hardware still finds the cache. hiDevice must not be null.
            if ((LeftHi != null) && (LeftHi.Id == hiDevice.Id))
            {
                // TryGetValue leaves characValue null when the UUID is not cached, so a miss
                // returns null and does not throw.
                _leftCharacteristics.TryGetValue(characteristicsId, out characValue);
            }
            else if ((RightHi != null) && (RightHi.Id == hiDevice.Id))
            {
                _rightCharacteristics.TryGetValue(characteristicsId, out characValue); 
            }

            // This is null when the device matches neither stored side.
            return characValue;
        }

        /// <summary>
        /// Sets the characteristic with the given UUID
        /// </summary>
        /// <param name="hiDevice">HI device</param>
        /// <param name="characteristicsId">UUID of the characteristic</param>
        /// <param name="characteristic">characteristic to store</param>
        public void SetCharacteristic(IDevice hiDevice, string characteristicsId,ICharacteristic characteristic)
        {
            // A device that matches neither side is not cached, so set the side with SetHi before
            // storing characteristics.
            if (LeftHi != null && LeftHi.Id == hiDevice.Id)
            {
                // The first characteristic stored for a UUID is kept; later calls with the same
                // UUID do not replace it.
                if (!_leftCharacteristics.ContainsKey(characteristicsId))
                {
                    _leftCharacteristics.Add(characteristicsId, characteristic); 
                }
            }
            else if (RightHi != null && RightHi.Id == hiDevice.Id)
            {
                if (!_rightCharacteristics.ContainsKey(characteristicsId))
                {
                    _rightCharacteristics.Add(characteristicsId, characteristic);
                }
            }
        }

        /// <summary>
        /// Clears both sides' caches but keeps the device references.
        /// </summary>
        public void ClearCharacteristics()
        {
            _leftCharacteristics.Clear();
            _rightCharacteristics.Clear();
        }
    }
}
