using System;
using Telravio.Core.Logging;
using TeleCare.Hi.Ble.Models;

namespace TeleCare.Hi.Ble.Services
{
    public class TerminalIoServiceParser
    {
        private const string LogTag = "TerminalIoServiceParser";
        private readonly AnswerParserUtils _answerParserUtils;
        private readonly Fb4HParser _fb4HParser;

        public TerminalIoServiceParser(AnswerParserUtils answerParserUtils, Fb4HParser fb4HParser)
        {
            _answerParserUtils = answerParserUtils;
            _fb4HParser = fb4HParser;
        }

        /// <summary>
        /// The protocol choice is decoded as a plain integer. It is not checked against any known
        /// set of values.
        /// </summary>
        public Object ParseProtocolChoice(byte[] answerData)
        {
            try
            {
                int protocolChoice = _answerParserUtils.ByteArrayToInt(answerData);
                Log.Message("ParseProtocolChoice = " + protocolChoice);
                return protocolChoice;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseProtocolChoice() throwed an Exception", exception);
            }
        }

        /// <summary>
        /// Decoding is delegated to Fb4HParser. Failures are wrapped in an Exception in the same
        /// way as the other Parse methods.
        /// </summary>
        public Object ParseFb4H(byte[] answerData)
        {
            try
            {
                Fb4HPackage fb4HPackage = _fb4HParser.ParseFb4H(answerData);
                return fb4HPackage;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseFb4H() throwed an Exception", exception);
            }
        }
    }
}
