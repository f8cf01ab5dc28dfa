using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Ble.Models
{
    public class AadCommand : BleCommand
    {
        /// <summary>
        /// The service UUID is the same advanced control service that ObleVolumeManager uses. The
        /// command is written to a separate characteristic under command id 0x01.
        /// </summary>
        public AadCommand(byte value)
            : base(value)
        {
            CommandId = 0x01;
            
            Classifier = EnumCommandClassifier.AdvancedControlService;
            ServiceUuid = "8B821572-0F0C-40BB-B422-3770FA72A864";
            CharacteristicUuid = "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49";
            Operation = Ble.Types.EnumBleOperation.Write;
        }
    }
}
