using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the RF operating mode of both aids, the mode in the last byte of the frame: 0 radio off
    /// (flight mode), 1 discovery mode (the default), 2 stream mode.
    /// </summary>
    public class RfOpModeCommand : BleCommand
    {
        public RfOpModeCommand(byte rfOpMode)
            : base(rfOpMode, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.RfOpMode;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
