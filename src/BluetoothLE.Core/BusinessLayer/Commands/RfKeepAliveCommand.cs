using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Keeps the radio of both aids on for a session (for Fb4H and AAD data); the session time-out code
    /// goes in the last byte of the frame. Command id 0x02 of the RF operating mode classifier.
    /// </summary>
    public class RfKeepAliveCommand : BleCommand
    {
        public RfKeepAliveCommand(byte sessionTimeOutCode)
            : base(sessionTimeOutCode, EnumEarSide.Both)
        {
            CommandId = 0x02;
            Classifier = EnumCommandClassifier.RfOpMode;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
