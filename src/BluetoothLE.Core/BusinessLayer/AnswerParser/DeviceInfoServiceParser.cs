/*
 * Converts raw byte answers into strings for values such as the device name, manufacturer, model,
 * hardware, firmware and software revisions, and serial number. Each public method passes its byte
 * array to the shared AnswerParserUtils converter, logs the result under one tag and returns it.
 * Any failure inside a method is rethrown as an AnswerParserException, so callers only ever need
 * to catch one exception type. The methods share no state besides the two injected helpers and may
 * be called in any order.
 */
using System;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class DeviceInfoServiceParser
    {
        /// <summary>
        /// Tag attached to every log entry written by this class, so its output can be filtered in
        /// the log.
        /// </summary>
        private const string LogTag = "DeviceInfoServiceParser";

        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;
        /// <summary>
        /// Both helpers are stored without a null check. If one is null, the problem only surfaces
        /// when a parse method runs: the resulting NullReferenceException is caught there and
        /// rethrown as an AnswerParserException.
        /// </summary>
        public DeviceInfoServiceParser(AnswerParserUtils answerParserUtils, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _logger = logger;
        }

        /// <summary>
        /// Returns the converted string typed as object, so callers must cast it back to string
        /// before use.
        /// </summary>
        public object ParseDeviceName(byte[] answerData)
        {
          
            try
            {
                var deviceName = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "deviceName" + deviceName);
                return deviceName;
            }
            catch (Exception ex)
            {
                // Only the message text of the caught exception is carried over. Its type, stack
                // trace and inner exception are not attached to the new exception.
                throw new AnswerParserException("ParseDeviceName() throwed an Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Uses the same conversion, logging and wrapping steps as ParseDeviceName; only the log
        /// label and the exception text differ.
        /// </summary>
        public object ParseManufacturerName(byte[] answerData)
        {

            try
            {
               
                var manufacturerName = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "manufacturerName"+manufacturerName);
                return manufacturerName;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseManufacturerName() throwed an Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Identical to the other parse methods apart from its labels. A change to the conversion
        /// rule has to be repeated in all seven methods.
        /// </summary>
        public object ParseModelName(byte[] answerData)
        {

            try
            {
             
                var modelName = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "modelName" + modelName);
                return modelName;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseModelName() throwed an Exception: " + ex.Message);
            }
        }

        public object ParseHardwareRevision(byte[] answerData)
        {
            try
            {
                var hardwareRevision = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "hardwareRevision" + hardwareRevision);
                return hardwareRevision;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseHardwareRevision() throwed an Exception: " + ex.Message);
            }
        }
        public object ParseFirmwareRevision(byte[] answerData)
        {
            try
            {
                var firmwareRevision = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "firmwareRevision" + firmwareRevision);
                return firmwareRevision;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseFirmwareRevision() throwed an Exception: " + ex.Message);
            }
        }
        public object ParseSoftwareRevision(byte[] answerData)
        {
            try
            {
                var softwareRevision = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "softwareRevision " + softwareRevision);
                return softwareRevision;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseSoftwareRevision() throwed an Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// The serial number comes back as whatever string the byte converter produces, so any
        /// padding bytes in the answer are not trimmed here.
        /// </summary>
        public object ParseSerialNumber(byte[] answerData)
        {
            try
            {
              
                var serialNumber = _answerParserUtils.ByteArrayToString(answerData);

                _logger.Log(LogTag, "serialNumber " + serialNumber);
                return serialNumber;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseSerialNumber() throwed an Exception: " + ex.Message);
            }
        }
    }
}
