/*
 * Parses Terminal IO answers. The protocol choice is converted to an int through AnswerParserUtils
 * and logged, while FB4H data is handed to Fb4HParser and cast to a list of packages. Both methods
 * rethrow any failure as an AnswerParserException that carries only the message.
 */
using System;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class TerminalIoServiceParser
    {
        private const string LogTag = "TerminalIoServiceParser";
        private readonly AnswerParserUtils _answerParserUtils;
        private readonly Fb4HParser _fb4HParser;
        private readonly ILogger _logger;

        public TerminalIoServiceParser(AnswerParserUtils answerParserUtils, Fb4HParser fb4HParser, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _fb4HParser = fb4HParser;
            _logger = logger;
        }

        public Object ParseProtocolChoice(byte[] answerData)
        {
            try
            {
                int protocolChoice = _answerParserUtils.ByteArrayToInt(answerData);
                _logger.Log(LogTag, "ParseProtocolChoice = " + protocolChoice);
                return protocolChoice;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseProtocolChoice() throwed an Exception: " + exception.Message);
            }
        }

        public Object ParseFb4H(byte[] answerData)
        {
            try
            {
                // An explicit cast is used, so if Fb4HParser returns another type the
                // InvalidCastException is caught below and rewrapped; a null result passes through
                // the cast as null.
                List<Fb4HPackage> fb4HPackages = (List<Fb4HPackage>)_fb4HParser.ParseFb4H(answerData);
                return fb4HPackages;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseFb4H() throwed an Exception: " + exception.Message);
            }
        }
    }
}
