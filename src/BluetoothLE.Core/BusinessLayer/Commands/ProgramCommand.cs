using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Switches both aids to a program: the program number in the last byte of the frame, the sound
    /// indicator (a beep on the switch) in bit 7 of byte 2.
    /// </summary>
    public class ProgramCommand : BleCommand
    {
        public ProgramCommand(byte program, SoundIndicator soundIndicator)
            : base(program, soundIndicator)
        {
            HiSide = EnumEarSide.Both;
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.ProgramChange;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
