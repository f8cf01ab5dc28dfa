/*
 * Maps a characteristic UUID to the parser that turns that characteristic's raw bytes into a typed
 * value. The constructor stores the injected service parsers and then builds a lookup table whose
 * entries are delegates bound to those parser instances. Parse upper-cases the incoming UUID,
 * looks up the delegate and runs it on the bytes. The table is built once in the constructor and
 * only read after that. All logging goes through the injected logger under one tag.
 */
using System;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
  public class BleAnswerParser : IBleAnswerParser
  {
    private const string LogTag = "BleAnswerParser";

    private readonly BatteryServiceParser _batteryServiceParser;
    private readonly DeviceInfoServiceParser _deviceInfoServiceParser;
    private readonly Fb4HParser _fb4HParser;
    private readonly TaltalinBondingServiceParser _taltalinBondingServiceParser;
    private readonly TaltalinHiServiceParser _taltalinHiServiceParser;
    private readonly TerminalIoServiceParser _terminalIoServiceParser;
    private readonly ConfigFileParser _configFileParser;
    private readonly ILogger _logger;

    /// <summary>
    /// Keys are UUID strings and values are delegates bound to the parser fields; it stays null
    /// until CreateAnswerParserTable runs in the constructor.
    /// </summary>
    private Dictionary<string, Func<byte[], object>> _answerParserTable = null;

    public BleAnswerParser(
      DeviceInfoServiceParser devInfoServiceParser,
      TaltalinHiServiceParser taltalinHiServiceParser,
      TerminalIoServiceParser terminalIoServiceParser,
      BatteryServiceParser batteryServiceParser,
      Fb4HParser fb4HParser,
      TaltalinBondingServiceParser taltalinBondingServiceParser,
      ConfigFileParser configFileParser,
      ILogger logger)
    {
      _deviceInfoServiceParser = devInfoServiceParser;
      _taltalinHiServiceParser = taltalinHiServiceParser;
      _terminalIoServiceParser = terminalIoServiceParser;
      _batteryServiceParser = batteryServiceParser;
      _fb4HParser = fb4HParser;

      _taltalinBondingServiceParser = taltalinBondingServiceParser;
      _configFileParser = configFileParser;
      _logger = logger;

      // Must come after every parser field is assigned, because each table entry is a delegate
      // created from a field's instance, and creating one from a null instance would throw.
      CreateAnswerParserTable();
    }

    /// <summary>
    /// Returns null when the UUID has no entry or answerData is null; exceptions thrown by a parser
    /// are logged and rethrown. The result is dynamic, so callers assign it straight to the type
    /// the characteristic carries (int, string, ActiveProgramInfo, List of Fb4HPackage, BondedDevice,
    /// ConfigFile).
    /// </summary>
    public dynamic Parse(string uuid, byte[] answerData)
    {

      _logger.Log(LogTag, "Parse method called with UUID : " + uuid);
      object parsedData = null;

      try
      {
        Func<byte[], object> parserMethod;

        // The default dictionary comparer is case-sensitive, so the UUID is upper-cased first: for
        // example "00002a19-0000-1000-8000-00805f9b34fb" becomes
        // "00002A19-0000-1000-8000-00805F9B34FB" and matches the entry with that key. A missing
        // key leaves parserMethod null instead of throwing. A null uuid fails at ToUpper before
        // the lookup and goes to the general catch.
        _answerParserTable.TryGetValue(uuid.ToUpper(), out parserMethod);
        if (parserMethod != null && answerData != null)
        {
          parsedData = parserMethod(answerData);
        }
      }
      catch (ArgumentNullException ex)
      {
        // Any ArgumentNullException raised inside the try, including one thrown by a parser
        // delegate, lands here and is replaced by an AnswerParserException that carries the UUID
        // and the original message.
        _logger.Log(LogTag, "Parser method not found for UUID = " + uuid);
        throw new AnswerParserException("Parser method not found for UUID = " + uuid + ": " + ex.Message);
      }
      catch (Exception e)
      {
        _logger.Log(LogTag, "AnswerParserException occured in Parse()\n" +    e.Message + "\n" + e.StackTrace);
        // A bare throw rethrows the same exception, with its original stack trace, after it has
        // been logged.
        throw;
      }

      return parsedData;
    }

    private void CreateAnswerParserTable()
    {
      // A collection initializer calls Add for each entry, so two entries with the same key would
      // throw ArgumentException from the constructor. That includes a named constant equal to one
      // of the literals. Literal keys are written in upper case so they match the upper-cased
      // lookup in Parse.
      _answerParserTable = new Dictionary<string, Func<byte[], object>>
      {
        {
          "8B8246C8-0F0C-40BB-B422-3770FA72A864", _taltalinHiServiceParser.ParseEar
        },
        {
          "8B82F55D-0F0C-40BB-B422-3770FA72A864", _taltalinHiServiceParser.ParseHiId
        },
        {
          "8B820369-0F0C-40BB-B422-3770FA72A864", _taltalinHiServiceParser.ParsePartnerHiId
        },
        {"8B823656-0F0C-40BB-B422-3770FA72A864", _taltalinHiServiceParser.ParseCrc},
        {
          "8B820C6D-0F0C-40BB-B422-3770FA72A864", _taltalinHiServiceParser.ParseObleVolume
        },
        {
          "8B8225E0-0F0C-40BB-B422-3770FA72A864",
          _taltalinHiServiceParser.ParseActiveProgramInfo
        },
        {
          TaltalinHiService.ActiveProgramInfoV6,
          _taltalinHiServiceParser.ParseActiveProgramInfoV6
        },
        {
          TaltalinHiService.ConfigurationFile, _configFileParser.ParseConfigFile
        },
        {
          "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49",
          _taltalinHiServiceParser.ParseAdvanceControlCommand
        },
        {
          "00002A00-0000-1000-8000-00805F9B34FB", _deviceInfoServiceParser.ParseDeviceName
        },
        {
          "00002A29-0000-1000-8000-00805F9B34FB",
          _deviceInfoServiceParser.ParseManufacturerName
        },
        {
          "00002A24-0000-1000-8000-00805F9B34FB", _deviceInfoServiceParser.ParseModelName
        },
        {
          "00002A27-0000-1000-8000-00805F9B34FB",
          _deviceInfoServiceParser.ParseHardwareRevision
        },
        {
          "00002A26-0000-1000-8000-00805F9B34FB",
          _deviceInfoServiceParser.ParseFirmwareRevision
        },
        {
          "00002A28-0000-1000-8000-00805F9B34FB",
          _deviceInfoServiceParser.ParseSoftwareRevision
        },
        {
          "00002A25-0000-1000-8000-00805F9B34FB", _deviceInfoServiceParser.ParseSerialNumber
        },
        {
          DataFetchingService.Consts.DataFetchingService.FitBit4Hearing, _fb4HParser.ParseFb4H
        },
        {
          "00002A19-0000-1000-8000-00805F9B34FB", _batteryServiceParser.ParseBatteryLevel
        },
        {
          "34DFC7CB-5252-430B-BA6D-DF2FE87914E7",
          _taltalinBondingServiceParser.ParseBondedDevice
        }
      };
    }
  }
}
