using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the volume (volume control position); the level goes in the last byte of the frame. The
    /// command goes to both aids, or to the aid of the given side.
    /// </summary>
    public class VolumeCommand : BleCommand
    {
        public VolumeCommand(byte volume)
            : this(volume, EnumEarSide.Both)
        {
        }

        public VolumeCommand(byte volume, EnumEarSide hiSide)
            : base(volume, hiSide)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.VolumeControl;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
