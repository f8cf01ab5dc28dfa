using System;
using Telravio.Core.Logging;
using TeleCare.Hi.Core.Models;

namespace TeleCare.Hi.Ble.Services
{
    public class BatteryServiceParser
    {
        private const string LogTag = "BatteryServiceParser";
        private readonly AnswerParserUtils _answerParserUtils;

        public BatteryServiceParser(AnswerParserUtils answerParserUtils)
        {
            _answerParserUtils = answerParserUtils;
        }

        public object ParseBatteryLevel(byte[] answerData)
        {
            try
            {
                var buffer = _answerParserUtils.ByteArrayToInt(answerData);
                // Levels not on a multiple of ten round up to the next ten, and exact values of
                // 30, 50 and 70 step up by ten. So 42 becomes 50 and 50 becomes 60, while 40 stays
                // 40.
                if ((buffer % 10) != 0 || ((buffer / 10) == 5) || ((buffer / 10) == 3) || ((buffer / 10) == 7))
                {
                    buffer = ((buffer / 10) + 1) * 10;
                }
                Log.Message("BatteryLevel " + buffer);
                return buffer;
            }
            catch (Exception ex)
            {
                throw new Exception("ParseDeviceName() throwed an AnswerParserException", ex);
            }
        }
    }
}
