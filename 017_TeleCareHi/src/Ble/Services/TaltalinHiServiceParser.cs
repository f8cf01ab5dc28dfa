using System;
using Telravio.Core.Logging;
using TeleCare.Hi.Ble.Models;

namespace TeleCare.Hi.Ble.Services
{
    public class TaltalinHiServiceParser
    {
        private readonly ActiveProgramInfoParser _activeProgramInfoParser;
        private readonly AnswerParserUtils _answerParserUtils;

        public TaltalinHiServiceParser(AnswerParserUtils answerParserUtils, ActiveProgramInfoParser activeProgramInfoParser)
        {
            _answerParserUtils = answerParserUtils;
            _activeProgramInfoParser = activeProgramInfoParser;
        }

        /// <summary>
        /// Returns Object, as every parser here does, so callers must cast to the concrete result
        /// type.
        /// </summary>
        public Object ParseActiveProgramInfo(byte[] answerData)
        {
            return _activeProgramInfoParser.ParseActiveProgramInfo(answerData);
        }

        /// <summary>
        /// Each Parse method wraps any conversion failure in a general Exception that names the
        /// method and keeps the original as the inner exception.
        /// </summary>
        public Object ParseEar(byte[] answerData)
        {
            try
            {
                int ear = _answerParserUtils.ByteArrayToInt(answerData);
                Log.Message("ParseEar = " + ear);
                return ear;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseEar() throwed an Exception", exception);
            }
        }

        public Object ParseHiId(byte[] answerData)
        {
            try
            {
                // The device id and the partner id are decoded the same way; only the log text
                // differs.
                string hiId = _answerParserUtils.ByteArrayToString(answerData);
                Log.Message("ParseHiId = " + hiId);
                return hiId;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseHiId() throwed an Exception", exception);
            }
        }

        public Object ParsePartnerHiId(byte[] answerData)
        {
            try
            {
                string hiId = _answerParserUtils.ByteArrayToString(answerData);
                Log.Message("ParsePartnerHiId = " + hiId);
                return hiId;
            }
            catch (Exception exception)
            {
                throw new Exception("ParsePartnerHiId() throwed an Exception", exception);
            }
        }

        public Object ParseCrc(byte[] answerData)
        {
            try
            {
                int crc = _answerParserUtils.ByteArrayToInt(answerData);
                Log.Message("ParseCrc = " + crc);
                return crc;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseCrc() throwed an Exception", exception);
            }
        }

        /// <summary>
        /// The volume answer is reduced to a bool here, while the volume notifications in
        /// ObleVolumeManager keep the raw 2-byte value.
        /// </summary>
        public Object ParseObleVolume(byte[] answerData)
        {
            try
            {
                var obleVolume = _answerParserUtils.ByteArrayToBool(answerData);
                Log.Message("ParseObleVolume = " + obleVolume.ToString());
                return obleVolume;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseObleVolume() throwed an Exception", exception);
            }
        }

        /// <summary>
        /// The command acknowledgement is decoded as a bool in the same way as the volume answer.
        /// </summary>
        public Object ParseAdvanceControlCommand(byte[] answerData)
        {
            try
            {
                var obleVolume = _answerParserUtils.ByteArrayToBool(answerData);
                Log.Message("ParseAdvanceControlCommand = " + obleVolume.ToString());
                return obleVolume;
            }
            catch (Exception exception)
            {
                throw new Exception("ParseAdvanceControlCommand() throwed an Exception", exception);
            }
        }
    }
}
