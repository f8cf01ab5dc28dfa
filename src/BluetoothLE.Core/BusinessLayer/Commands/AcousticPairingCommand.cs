using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Gives one aid its acoustic (ARC) address, the channel its tone commands carry; the address goes
    /// in the last byte of the frame and the command only to the aid of the given side.
    /// </summary>
    public class AcousticPairingCommand : BleCommand
    {
        public AcousticPairingCommand(byte acousticAddress, EnumEarSide hiSide)
            : base(acousticAddress, hiSide)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.Arc;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
