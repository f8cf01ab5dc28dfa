using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the speech-in-loud-noise focus of both aids; the EnumSlnfState value goes in the last byte
    /// of the frame.
    /// </summary>
    public class SlnfCommand : BleCommand
    {
        public SlnfCommand(byte slnfState)
            : base(slnfState, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.Slnf;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
