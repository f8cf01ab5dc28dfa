/*
 * Switches the motion-sensor feature on and off. IsDisabled starts from the stored configuration.
 * Enable and Disable save the new state, set IsAadEnabled on the configuration manager, and start
 * or stop Aad through the Aad manager.
 */
using MyHearing.Core;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Enums;
using GalneNix.Models.DataLogging;
using GalneNix.Repositories;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;

namespace GalneNix.Services
{
    public class MotionSensorService : EnableableService, IMotionSensorService
    {
        private readonly IBluetoothLE _btService;

        private readonly IAadManager _aadManager;

        private readonly IConfigurationRepository _configurationRepository;

        private readonly IHearingDeviceService _hearingDeviceService;

        private readonly IDeviceAccess _deviceAccess;

        private readonly IFoundationConfigurationManager _configurationManager;

        public MotionSensorService(
            IBluetoothLE btService,
            IAadManager aadManager,
            IConfigurationRepository configurationRepository,
            IHearingDeviceService hearingDeviceService,
            IDeviceAccess deviceAccess,
            IFoundationConfigurationManager configurationManager
        )
        {
            _btService = btService;
            _aadManager = aadManager;
            _configurationRepository = configurationRepository;
            _hearingDeviceService = hearingDeviceService;
            _deviceAccess = deviceAccess;
            _configurationManager = configurationManager;
            InitState();
        }

        private async void InitState()
        {
            var configuration = await _configurationRepository.GetLatestConfiguration();
            // Any state other than Activated leaves the service disabled.
            IsDisabled = configuration.MotionSensorState != MotionSensorState.Activated;
        }

        public override void Enable()
        {
            base.Enable();

            _configurationRepository.SetMotionSensorState(MotionSensorState.Activated);
            _configurationManager.IsAadEnabled = true;

            // Aad is started only outside acoustic mode, while Disable always stops it.
            if (!_deviceAccess.IsAcousticMode)
            {
                _aadManager.StartAad();
            }
        }

        public override void Disable()
        {
            base.Disable();

            _configurationRepository.SetMotionSensorState(MotionSensorState.Deactivated);
            _configurationManager.IsAadEnabled = false;

            _aadManager.StopAad();
        }

        public void InitBtHandler()
        {
        }

        /// <summary>
        /// Bluetooth On calls Enable and Off calls Disable, so the state is also saved to the
        /// configuration. Any other Bluetooth state is ignored.
        /// </summary>
        private void BtServiceOnStateChanged(object sender, BluetoothStateChangedArgs bluetoothStateChangedArgs)
        {
            var state = bluetoothStateChangedArgs.NewState;
            if (state == BluetoothState.On)
            {
                Enable();
            }
            if (state == BluetoothState.Off)
            {
                Disable();
            }
        }
    }
}
