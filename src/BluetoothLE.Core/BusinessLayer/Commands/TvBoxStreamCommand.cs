using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Starts (1) or stops (0) streaming from the bonded TV box in both aids; the value goes in the
    /// last byte of the frame.
    /// </summary>
    public class TvBoxStreamCommand : BleCommand
    {
        public TvBoxStreamCommand(byte streamState)
            : base(streamState, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.TvBoxStream;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
