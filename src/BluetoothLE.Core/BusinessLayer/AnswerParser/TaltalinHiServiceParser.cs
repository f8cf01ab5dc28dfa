/*
 * Converts raw answers from the Hi service into boxed values. Active program info goes straight to
 * ActiveProgramInfoParser. Ear, both ids, the CRC and the two flags go through AnswerParserUtils
 * conversions, and each result is logged under one tag before it is returned as Object.
 */
using System;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class TaltalinHiServiceParser
    {
        private const string LogTag = "TaltalinHiServiceParser";
        private readonly ActiveProgramInfoParser _activeProgramInfoParser;
        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;

        public TaltalinHiServiceParser(AnswerParserUtils answerParserUtils, ActiveProgramInfoParser activeProgramInfoParser, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _activeProgramInfoParser = activeProgramInfoParser;
            _logger = logger;
        }

        /// <summary>
        /// Nothing is caught here, so any exception from ActiveProgramInfoParser reaches the caller
        /// unchanged rather than as an AnswerParserException.
        /// </summary>
        public Object ParseActiveProgramInfo(byte[] answerData)
        {
            return _activeProgramInfoParser.ParseActiveProgramInfo(answerData);
        }

        /// <summary>
        /// The V6 characteristic carries the V5 block and, after it, the ARC address, SLNF and Nele.
        /// </summary>
        public Object ParseActiveProgramInfoV6(byte[] answerData)
        {
            return _activeProgramInfoParser.ParseActiveProgramInfoV6(answerData);
        }

        /// <summary>
        /// Each Parse method wraps any conversion failure in an AnswerParserException that names the
        /// method and carries the original message.
        /// The aid sends 0 for left and 1 for right; the result is the EnumEarSide number (Left or
        /// Right as an int), which the pairing managers cast to EnumEarSide. Any other value throws.
        /// </summary>
        public Object ParseEar(byte[] answerData)
        {
            try
            {
                int ear = _answerParserUtils.ByteArrayToInt(answerData);
                _logger.Log(LogTag, "ParseEar = " + ear);
                // The range check sits inside the try, so a value such as 2 raises
                // ArgumentOutOfRangeException, which the catch below turns into an
                // AnswerParserException whose message holds "ear must be 0 (left) or 1 (right)".
                if (0 != ear && 1 != ear)
                {
                    throw new ArgumentOutOfRangeException("answerData", ear, "ear must be 0 (left) or 1 (right)");
                }
                return (int)(0 == ear ? EnumEarSide.Left : EnumEarSide.Right);
            }
            catch (Exception exception)
            {
                // Only the message text is kept; the inner exception and its stack trace are not
                // attached.
                throw new AnswerParserException("ParseEar() throwed an Exception: " + exception.Message);
            }
        }

        public Object ParseHiId(byte[] answerData)
        {
            try
            {
                // The string comes back exactly as AnswerParserUtils builds it, with no trimming
                // or validation here.
                string hiId = _answerParserUtils.ByteArrayToString(answerData);
                _logger.Log(LogTag, "ParseHiId = " + hiId);
                return hiId;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseHiId() throwed an Exception: " + exception.Message);
            }
        }

        /// <summary>
        /// Uses the same conversion as ParseHiId; only the log label and the exception message
        /// differ.
        /// </summary>
        public Object ParsePartnerHiId(byte[] answerData)
        {
            try
            {
                string hiId = _answerParserUtils.ByteArrayToString(answerData);
                _logger.Log(LogTag, "ParsePartnerHiId = " + hiId);
                return hiId;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParsePartnerHiId() throwed an Exception: " + exception.Message);
            }
        }

        public Object ParseCrc(byte[] answerData)
        {
            try
            {
                // The CRC is returned as an int and is not compared against anything in this
                // class.
                int crc = _answerParserUtils.ByteArrayToInt(answerData);
                _logger.Log(LogTag, "ParseCrc = " + crc);
                return crc;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseCrc() throwed an Exception: " + exception.Message);
            }
        }

        public Object ParseObleVolume(byte[] answerData)
        {
            try
            {
                // The result is boxed as a bool, so callers must unbox it as bool and not as a
                // byte or int.
                var obleVolume = _answerParserUtils.ByteArrayToBool(answerData);
                _logger.Log(LogTag, "ParseObleVolume = " + obleVolume.ToString());
                return obleVolume;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseObleVolume() throwed an Exception: " + exception.Message);
            }
        }

        public Object ParseAdvanceControlCommand(byte[] answerData)
        {
            try
            {
                // Shares ParseObleVolume's boolean conversion; only the log label and the
                // exception message differ.
                var obleVolume = _answerParserUtils.ByteArrayToBool(answerData);
                _logger.Log(LogTag, "ParseAdvanceControlCommand = " + obleVolume.ToString());
                return obleVolume;
            }
            catch (Exception exception)
            {
                throw new AnswerParserException("ParseAdvanceControlCommand() throwed an Exception: " + exception.Message);
            }
        }
    }
}
