using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Ble.Models
{
    /// <summary>
    /// Writes command id 0x09 to the advanced control command characteristic on the Hi service.
    /// </summary>
    public class GetFb4HFrame : BleCommand
    {
        public GetFb4HFrame(byte value)
            : base(value)
        {
            CommandId = 0x09;
            Classifier = EnumCommandClassifier.Fb4H;
            ServiceUuid = "8B821572-0F0C-40BB-B422-3770FA72A864";
            // Matches TaltalinHiService.AdvancedControlCommand. The reply comes back by
            // indication.
            CharacteristicUuid = "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49";
            Operation = EnumBleOperation.Write;
        }
    }
}
