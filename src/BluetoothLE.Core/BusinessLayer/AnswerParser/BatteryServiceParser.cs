/*
 * Converts a battery-level answer to an int through ByteArrayToInt, rounds it up to a multiple of
 * ten, logs it and returns it boxed as object. Any failure becomes an AnswerParserException
 * carrying the cause's message.
 */
using System;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class BatteryServiceParser
    {
        private const string LogTag = "BatteryServiceParser";
        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;

        public BatteryServiceParser(AnswerParserUtils answerParserUtils, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _logger = logger;
        }

        public object ParseBatteryLevel(byte[] answerData)
        {
            try
            {
                var buffer = _answerParserUtils.ByteArrayToInt(answerData);
                // A value that is not a multiple of ten rounds up to the next one, and exact 30,
                // 50 and 70 also move up a step. For example, 42 gives 50, 50 gives 60, and 40
                // stays 40.
                if ((buffer % 10) != 0 || ((buffer / 10) == 5) || ((buffer / 10) == 3) || ((buffer / 10) == 7))
                {
                    buffer = ((buffer / 10) + 1) * 10;
                }
                _logger.Log(LogTag, "BatteryLevel " + buffer);
                return buffer;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseBatteryLevel() throwed an AnswerParserException: " + ex.Message);
            }
        }
    }
}
