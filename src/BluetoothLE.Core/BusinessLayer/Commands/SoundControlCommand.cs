using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the sound balance (sound control) of both aids: a 4-bit two's complement tilt from -8 to 7,
    /// as CommandUtils.GetSoundBalanceValue gives it, in the last byte of the frame.
    /// </summary>
    public class SoundControlCommand : BleCommand
    {
        public SoundControlCommand(byte soundControl)
            : base(soundControl, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.SoundBalance;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
