using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the tinnitus masker level of both aids; the level goes in the last byte of the frame.
    /// </summary>
    public class TinnitusVolumeCommand : BleCommand
    {
        public TinnitusVolumeCommand(byte tinnitusVolume)
            : base(tinnitusVolume, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.TinitusMasker;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
