using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    public class AadCommand : BleCommand
    {
        /// <summary>
        /// The service is the Hi service that ObleVolumeManager uses. The command is written to the
        /// advanced control command characteristic under command id 0x01; both UUIDs depend on
        /// the firmware version.
        /// </summary>
        public AadCommand(byte value)
            : base(value)
        {
            CommandId = 0x01;
            
            Classifier = EnumCommandClassifier.Aad;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
