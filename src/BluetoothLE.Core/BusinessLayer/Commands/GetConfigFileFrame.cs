using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Requests one frame of the configuration file: command id 0x09 of the request-configuration
    /// classifier with the frame number in the last byte. The frame comes back by notification on
    /// TaltalinHiService.ConfigurationFile.
    /// </summary>
    public class GetConfigFileFrame : BleCommand
    {
        public GetConfigFileFrame(byte value)
            : base(value)
        {
            CommandId = 0x09;
            Classifier = EnumCommandClassifier.RequestCfg;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
