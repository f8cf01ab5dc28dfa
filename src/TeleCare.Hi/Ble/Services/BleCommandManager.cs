/*
 * Runs a command against one HI device or against each paired one in turn. ExecuteCommand turns
 * the incoming command into a BleCommand through the factory. ExecuteCommandOnHiDevice then
 * resolves the service and characteristic through the BLE adapter and either writes to the
 * characteristic or starts notifications, depending on the operation. The last command that
 * reached a characteristic is kept in a field. ExecuteCommand checks it afterwards to start the
 * active program info timer for the advanced control characteristic.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Interfaces;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;

namespace TeleCare.Hi.Ble.Services
{
  public class BleCommandManager : IBleCommandManager
  {
    private const string LogTag = "BleCommandManager";

    private readonly IActiveProgramInfoManager _activeProgramInfoManager;
    private readonly IBleAdapter _bleAdapter;
    private readonly CommandFactory _commandFactory;
    private readonly PairedHis _pairedHis;
    /// <summary>
    /// Written by ExecuteCommandOnHiDevice once both lookups succeed, and read by ExecuteCommand
    /// after all devices are processed; it is not reset between calls.
    /// </summary>
    private BleCommand _currentcommand = null;

    public BleCommandManager(IBleAdapter bleAdapter,
      CommandFactory commandFactory, PairedHis pairedHis, IActiveProgramInfoManager activeProgramInfoManager)
    {
      _bleAdapter = bleAdapter;
      _commandFactory = commandFactory;
      _activeProgramInfoManager = activeProgramInfoManager;
      _pairedHis = pairedHis;
    }

    public async Task<bool> ExecuteCommand(ICommand command, IDevice hiDevice = null)
    {
      bool result = false;
      // Called outside the try block, so an exception from the factory reaches the caller instead
      // of being logged here.
      BleCommand bleCommand = _commandFactory.GetCommand(command);
      try
      {
        Log.Message("ExecuteCommand method is called");

        Log.Message("ExecuteCommand for HI Side " + command.HiSide);

        var list = _pairedHis.GetList();
        // With no device given, the command is sent to each paired HI one after another. Each
        // per-device call catches its own exceptions, so a failure on one device does not stop the
        // rest.
        if (hiDevice == null)
        {
          foreach (var pairedHi in list)
          {
            await ExecuteCommandOnHiDevice(pairedHi, bleCommand);
          }
        }
        else
        {
          await ExecuteCommandOnHiDevice(hiDevice, bleCommand);
        }
        
        //START Advanced control command timer if the command is advanced control
        if (_currentcommand != null && "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49" == _currentcommand.CharacteristicUuid)
        {
          _activeProgramInfoManager.StartActiveProgramInfoTimer();
        }
      }
      catch (Exception ex)
      {
        Log.Message("BluetoothLeException occured in ExecuteCommand()\n" + ex.Message + "\n" +
                    ex.StackTrace);
        Log.Message("BluetoothLeException occured in ExecuteCommand()\n" + ex.Message + "\n" +
                    ex.StackTrace);
        Log.Exception(ex);
      }

      return result;
    }

    private async Task ExecuteCommandOnHiDevice(IDevice pairedHi, BleCommand bleCommand)
    {
      try
      {
        // Null entries from the paired list are skipped without logging.
        if (pairedHi != null)
        {
          // Both lookups run before _currentcommand is set, so a device whose service or
          // characteristic cannot be fetched leaves the field unchanged, and its exception is
          // logged by the catch below.
          IService service = await _bleAdapter.GetService(pairedHi, bleCommand.ServiceUuid);
          ICharacteristic characteristicToUse = await _bleAdapter.GetCharacteristic(
            service, bleCommand.CharacteristicUuid);

          _currentcommand = bleCommand;

          switch (bleCommand.Operation)
          {
            case Types.EnumBleOperation.Write:
              await _bleAdapter.Write(characteristicToUse, bleCommand.GetCommandString());
              break;
            // Notify and Indicate take the same path: both subscribe through StartNotify with a
            // null argument. Read and unknown operations send nothing and only reach the final log
            // message.
            case Types.EnumBleOperation.Notify:
              await _bleAdapter.StartNotify(characteristicToUse, null);
              break;
            case Types.EnumBleOperation.Indicate:
              await _bleAdapter.StartNotify(characteristicToUse, null);
              break;
            case Types.EnumBleOperation.Read:
              break;
            default:
              break;
          }

          Log.Message("Executed Command on HI : " + pairedHi.Id);
        }
      }
      catch (Exception to)
      {
        Log.Exception(to);
      }
    }
  }
}
