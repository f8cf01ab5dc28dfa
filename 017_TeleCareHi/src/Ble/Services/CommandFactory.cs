using TeleCare.Hi.Core.Models;

using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Ble.Services
{
    public class CommandFactory
    {
        /// <summary>
        /// Maps a generic Command to its BLE form by its CommandType. Returns null when the input
        /// is not a Command or its type has no case here, so callers must check for null.
        /// </summary>
        public BleCommand GetCommand(ICommand command)
        {
            var commandModel = command as Command;
            BleCommand bleCommand = null;
            if (commandModel != null)
            {
                switch (commandModel.CommandType)
                {
                    case EnumCommand.Aad:
                        bleCommand = new AadCommand(commandModel.Value1);
                        break;
                    case EnumCommand.Fb4H:
                        bleCommand = new GetFb4HFrame(commandModel.Value1);
                        break;
                    // Passes the bond request, handle and side through unchanged, as
                    // BondingService builds them directly.
                    case EnumCommand.BondedDeviceAccess:
                        bleCommand = new BondedDeviceAccessCommand(commandModel.BondRequest,
                            commandModel.DeviceHandle,
                            commandModel.HiSide);
                        break;
                }
            }
            return bleCommand;
        }
    }
}
