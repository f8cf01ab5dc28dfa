/*
 * Keeps device information as a single record with Id 0: every getter loads it fresh through
 * GetDeviceInformation, and every setter runs Update, which loads the record, changes one field
 * and saves the whole record under a lock.
 */
using System;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.DataAccessLayer;

namespace BluetoothLE.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// Each property reads and writes its field of the one device information record in the
    /// repository; a value set is stored at once, and before anything is stored every field reads null.
    /// </summary>
    public class DeviceInformationManager : IDeviceInformationManager
    {
        /// <summary>
        /// Every read and save uses this id, so all properties share one stored record.
        /// </summary>
        private const int DeviceInformationId = 0;
        private readonly IDeviceInformationRepository _deviceInformationRepository;
        /// <summary>
        /// Guards the load-modify-save in Update on this instance, so two setters running at once
        /// can't each load the old record and overwrite the other's field; getters don't take it.
        /// </summary>
        private readonly object _lock = new object();

        public DeviceInformationManager(IDeviceInformationRepository deviceInformationRepository)
        {
            _deviceInformationRepository = deviceInformationRepository;
        }

        public string DeviceName
        {
            // Each access goes to the repository; nothing is cached here.
            get { return GetDeviceInformation().DeviceName; }
            set { Update(deviceInformation => deviceInformation.DeviceName = value); }
        }

        public string ManufacturerName
        {
            get { return GetDeviceInformation().ManufacturerName; }
            set { Update(deviceInformation => deviceInformation.ManufacturerName = value); }
        }

        public string ModelNumberLeft
        {
            get { return GetDeviceInformation().ModelNumberLeft; }
            set { Update(deviceInformation => deviceInformation.ModelNumberLeft = value); }
        }

        public string ModelNumberRight
        {
            get { return GetDeviceInformation().ModelNumberRight; }
            set { Update(deviceInformation => deviceInformation.ModelNumberRight = value); }
        }

        public string HardwareRevision
        {
            get { return GetDeviceInformation().HardwareRevision; }
            set { Update(deviceInformation => deviceInformation.HardwareRevision = value); }
        }

        public string FirmwareRevision
        {
            get { return GetDeviceInformation().FirmwareRevision; }
            set { Update(deviceInformation => deviceInformation.FirmwareRevision = value); }
        }

        public string SoftwareRevision
        {
            get { return GetDeviceInformation().SoftwareRevision; }
            set { Update(deviceInformation => deviceInformation.SoftwareRevision = value); }
        }

        public string SerialNumber
        {
            get { return GetDeviceInformation().SerialNumber; }
            set { Update(deviceInformation => deviceInformation.SerialNumber = value); }
        }

        private DeviceInformation GetDeviceInformation()
        {
            // When no record is stored yet, a new one with Id 0 is returned instead of null, so
            // getters give null fields and Update saves that new object.
            return _deviceInformationRepository.GetDeviceInformation(DeviceInformationId)
                   ?? new DeviceInformation { Id = DeviceInformationId };
        }

        private void Update(Action<DeviceInformation> setField)
        {
            lock (_lock)
            {
                var deviceInformation = GetDeviceInformation();
                // Applies the caller's single field change to the loaded record, so the save that
                // follows keeps every other field as it was stored.
                setField(deviceInformation);
                _deviceInformationRepository.SaveDeviceInformation(deviceInformation);
            }
        }
    }
}
