/*
 * Prepares the request for an Fb4H frame: command id 0x09, sent as a RequestUct write to the hi
 * service's advanced control characteristic, with the constructor's byte passed to the base
 * command.
 */
using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    public class GetFb4HFrame : BleCommand
    {
        public GetFb4HFrame(byte value)
            : base(value)
        {
            CommandId = 0x09;
            Classifier = EnumCommandClassifier.RequestUct;
            ServiceUuid = Services.TaltalinHi;
            // Matches TaltalinHiService.AdvancedControlCommand. The reply comes back by
            // indication.
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
