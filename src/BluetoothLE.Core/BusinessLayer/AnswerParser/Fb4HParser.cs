using System;
using System.Collections.Generic;
using System.Linq;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// Splits one 93-byte daily usage answer into fifteen 6-byte packages. The last package also
    /// carries the operation-time counter.
    /// </summary>
    public class Fb4HParser
    {
      
        private const string LogTag = "Fb4HParser";

        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;

        public Fb4HParser(AnswerParserUtils answerParserUtils, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _logger = logger;
        }


        public object ParseFb4H(byte[] answerData)
        {
            try
            {
                // Only a non-null answer of exactly 93 bytes is parsed. Any other input throws,
                // and that exception is wrapped again by the catch below.
                if (null != answerData && 93 == answerData.Length)
                {
                    IList<byte> tmpFB4HArray = answerData.ToList();
                    // The whole answer is reversed first, so package 0 comes from the last six
                    // bytes received and the counter from the first three. Every offset below
                    // refers to this reversed order. On an IList the call binds to LINQ's Reverse,
                    // which returns the reversed sequence instead of reversing in place.
                    tmpFB4HArray = tmpFB4HArray.Reverse().ToList();
                    var allPackagesList = new List<Fb4HPackage>();

                    /* The first 90 bytes from the tmpFB4HArray are the packages. 
                     * The remaning 3 bytes are the counter bytes. */
                    var packagesByteList = tmpFB4HArray.Take(90).ToList();

                    /* Iterates the packages */
                    for (var j = 0; j < 15; j++)
                    {
                        // Package j covers reversed bytes j*6 to j*6+5; for example, j = 14 covers
                        // bytes 84 to 89.
                        var onePackage = packagesByteList.Skip(j * 6).Take(6).ToArray();

                        /* Parses the byte[] into a single package */
                        var convertedPackage = ConvertSinglePackageToFb4HPackage(onePackage);

                        allPackagesList.Add(convertedPackage);
                    }
                    var operationTimeArray = tmpFB4HArray.Skip(90).Take(3).ToArray();
                    // The counter bytes are put back in their received order before conversion,
                    // undoing the reversal for those three bytes only.
                    var backconvertedOperationTimeArray = new byte[3];
                    backconvertedOperationTimeArray[0] = operationTimeArray[2];
                    backconvertedOperationTimeArray[1] = operationTimeArray[1];
                    backconvertedOperationTimeArray[2] = operationTimeArray[0];
                    // Only the last package gets the counter. The other fourteen keep their
                    // default value.
                    allPackagesList.Last().OperationTimeCounter = _answerParserUtils.ByteArrayToInt(backconvertedOperationTimeArray);
                    _logger.Log(LogTag, " Operation Timer : "+allPackagesList.Last().OperationTimeCounter);
               
                   // The counter's hex form and value are also written to the log file.
                   _logger.File(LogTag, _answerParserUtils.ByteArrayToHexString(backconvertedOperationTimeArray)+" = "+allPackagesList.Last().OperationTimeCounter);

                    return allPackagesList;


                }
                throw new AnswerParserException("ParseFb4H() throwed an AnswerParserException - FitBit Data is invalid");
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseFb4H() throwed an AnswerParserException: " + ex.Message);
            }
        }

        /* This function converts a single package array with 6 bytes into the FB4HPackageObject */
        protected Fb4HPackage ConvertSinglePackageToFb4HPackage(byte[] inputBytes)
        {
            // Each 6-byte package is decoded as follows. Byte 0 gives own voice and wind from two
            // nibble conversions. Bytes 1 to 3 each give two class values, chosen by the
            // true/false flag. Byte 4 gives the maximum level and byte 5 the mean level. The
            // method returns null when the input is not exactly 6 bytes.
            if (null != inputBytes && 6 == inputBytes.Length)
            {
                var inputBytesList = inputBytes.ToList();

                var frame = new Fb4HPackage
                {
                    OwnVoiceRaw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(0).Take(1).Single(), false),
                    Wind = _answerParserUtils.Convert4BitsToDouble(inputBytesList.Skip(0).Take(1).Single(), 4, false),
                    Class6Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(1).Take(1).Single(), false),
                    Class5Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(1).Take(1).Single(), true),
                    Class4Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(2).Take(1).Single(), false),
                    Class3Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(2).Take(1).Single(), true),
                    Class2Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(3).Take(1).Single(), false),
                    Class1Raw = _answerParserUtils.Convert4BitsToInteger(inputBytesList.Skip(3).Take(1).Single(), true),
                    LevelMax = _answerParserUtils.ConvertByteToDouble(inputBytesList.Skip(4).Take(1).Single(), 1),
                    LevelMean = _answerParserUtils.ConvertByteToDouble(inputBytesList.Skip(5).Take(1).Single(), 1)
                };

                return frame;
            }
            return null;

        }

    }
}
