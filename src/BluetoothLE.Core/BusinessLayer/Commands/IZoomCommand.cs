using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the iZoom (intelligent zoom) level of both aids; the level goes in the last byte of the frame.
    /// </summary>
    public class IZoomCommand : BleCommand
    {
        public IZoomCommand(byte iZoom)
            : base(iZoom, EnumEarSide.Both)
        {
            CommandId = 0x01;
            Classifier = EnumCommandClassifier.IntelliZoom;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }
    }
}
