using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Mutes (1) or unmutes (0) the receivers of both aids, the EnumAcousticMuteUnmuteValues value in the
    /// last byte of the frame.
    /// </summary>
    public class ReceiverMuteCommand : BleCommand
    {
        public ReceiverMuteCommand(byte muteState)
            : base(muteState, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.RecMute;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
