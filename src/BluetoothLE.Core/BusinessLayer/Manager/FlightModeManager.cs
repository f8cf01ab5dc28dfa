using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.DBManager;

namespace BluetoothLE.Core.BusinessLayer.Manager
{
    /// <summary>
    /// Flight mode is the hearing aids' radio switched off (ActualHiRfState false); while it is on,
    /// BlePairingManager.Pair answers FlightModeOn without trying. Deactivating it marks the radio as
    /// on, pairs again and, once the aids are paired, writes the RF operating mode command
    /// (discovery mode, the aids' normal radio mode) to them so they keep their radio on. A pairing
    /// that fails leaves flight mode on, so the next try deactivates it again.
    /// </summary>
    public class FlightModeManager
    {
        private const byte RfDiscoveryMode = 0x01;
        private readonly IBlePairingManager _blePairingManager;
        private readonly IBleCommandManager _bleCommandManager;
        private readonly IFoundationConfigurationManager _configurationManager;

        public FlightModeManager(IBlePairingManager blePairingManager, IBleCommandManager bleCommandManager,
            IFoundationConfigurationManager configurationManager)
        {
            _blePairingManager = blePairingManager;
            _bleCommandManager = bleCommandManager;
            _configurationManager = configurationManager;
        }

        public async Task<EnumBlePairingStatus> DeactivateFlightMode()
        {
            _configurationManager.ActualHiRfState = true;
            EnumBlePairingStatus pairingStatus = await _blePairingManager.Pair();
            if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
            {
                await _bleCommandManager.ExecuteCommand(new Command(EnumCommand.RfOpMode, RfDiscoveryMode));
                _configurationManager.IsHiInRfState = true;
            }
            else
            {
                _configurationManager.ActualHiRfState = false;
            }
            return pairingStatus;
        }
    }
}
