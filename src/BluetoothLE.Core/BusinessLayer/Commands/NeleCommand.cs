using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Switches Nele on (1) or off (0) in both aids. Nele belongs to the noise handling of the Slnf
    /// classifier; it is told apart from the Slnf state by command id 0x02.
    /// </summary>
    public class NeleCommand : BleCommand
    {
        public NeleCommand(byte neleState)
            : base(neleState, EnumEarSide.Both)
        {
            CommandId = 0x02;
            Classifier = EnumCommandClassifier.Slnf;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
