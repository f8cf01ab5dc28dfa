/*
 * Converts answer bytes into hex strings, strings of '0' and '1' characters, UTF-8 text, integers
 * and booleans, and turns some of these back into bytes. Bit-field reads work on text:
 * ByteArrayToBinaryString expands each byte to eight MSB-first digits, and GetBlockInt and
 * GetBlockBool take Substring(StartIndex, Length) of that string, so offsets count from the top
 * bit of the first byte. GetByteBlock must run first: it cuts a block's bytes out of the whole
 * answer and stores them on the block for the field readers. The only state is the hex lookup
 * table, built in the constructor and read only by HexStringToBinaryString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// Converts between byte arrays, hex strings and MSB-first binary strings, and reads bit fields
    /// out of blocks. Errors are rewrapped as plain Exception with the cause kept as
    /// InnerException.
    /// </summary>
    public class AnswerParserUtils
    {
        /// <summary>
        /// Maps each lower-case hex digit to its four binary digits, MSB first. It has no
        /// upper-case keys, so a lookup must use lower-case characters.
        /// </summary>
        readonly Dictionary<char, string> _hexCharacterToBinary;

        public string ByteArrayToHexString(byte[] array)
        {
            try
            {
                // BitConverter gives "0A-FF". Dropping the dashes gives "0AFF", upper case with
                // two characters per byte.
                return BitConverter.ToString(array).Replace("-", "");
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("ByteArrayToHexString() throwed an ArgumentNullException", ex);
            }
        }

        /// <summary>
        /// Expects two hex digits per byte, most significant pair first, so "0AFF" gives { 0x0A,
        /// 0xFF }. A pair that is not valid hex makes Convert.ToByte throw.
        /// </summary>
        public byte[] HexStringToByteArray(string hexString)
        {
            try
            {
                // An odd-length string loses its last character silently; "ABC" yields a single
                // byte, 0xAB.
                int NumberChars = hexString.Length / 2;
                byte[] bytes = new byte[NumberChars];
                for (int i = 0; i < NumberChars; i++)
                {
                    bytes[i] = Convert.ToByte(hexString.Substring(2 * i, 2), 16);
                }
                return bytes;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // This clause must come before the ArgumentException clause because
                // ArgumentOutOfRangeException derives from it, and C# rejects a catch that follows
                // one for its base type.
                throw new Exception("HexStringToByteArray() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("HexStringToByteArray() throwed an ArgumentException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("HexStringToByteArray() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("HexStringToByteArray() throwed an OverflowException", ex);
            }
        }

        public string HexStringToBinaryString(string hexString)
        {
            StringBuilder bs;
            string lowerCaseHex;

            try
            {
                bs = new StringBuilder();
                // Characters outside 0-9 and a-f are skipped, not rejected, so "0x1" gives 0000
                // 0001 and the 'x' is dropped.
                lowerCaseHex = hexString.ToLower();

                for (int i = 0; i < lowerCaseHex.Length; i++)
                {
                    char c = lowerCaseHex[i];
                    // The input was lowered first because the table holds only lower-case keys, so
                    // "A3" and "a3" both give "10100011".
                    if (_hexCharacterToBinary.ContainsKey(c))
                    {
                        bs.Append(_hexCharacterToBinary[char.ToLower(c)]);
                    }
                }
                // The same variable now holds the binary result, which is returned after the try
                // block.
                lowerCaseHex = bs.ToString();
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("HexStringToBinaryString() throwed an ArgumentNullException", ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("HexStringToBinaryString() throwed an ArgumentOutOfRangeException", ex);
            }
            return lowerCaseHex;
        }

        /// <summary>
        /// The output length is always eight times the byte count. GetBlockInt and GetBlockBool
        /// depend on this when they turn bit offsets into string positions.
        /// </summary>
        public string ByteArrayToBinaryString(byte[] array)
        {
            try
            {
                string result = string.Empty;
                foreach (byte byteVal in array)
                {
                    // Padding to eight keeps each byte at a fixed width, so bit offsets line up: 5
                    // becomes "00000101". An empty array gives an empty string.
                    result += Convert.ToString(byteVal, 2).PadLeft(8, '0');
                }
                return result;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("ByteArrayToBinaryString() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("ByteArrayToBinaryString() throwed an ArgumentException", ex);
            }
        }

        /// <summary>
        /// Reverses ByteArrayToBinaryString, so "1111000010101010" gives { 0xF0, 0xAA }. Any
        /// character other than '0' or '1' makes Convert.ToByte throw.
        /// </summary>
        public byte[] BinaryStringToByteArray(string binaryString)
        {
            try
            {
                // Trailing bits that do not fill a whole byte are ignored; 12 bits yield one byte.
                int numberOfBytes = binaryString.Length / 8;
                byte[] bytes = new byte[numberOfBytes];
                for (int i = 0; i < numberOfBytes; i++)
                {
                    bytes[i] = Convert.ToByte(binaryString.Substring(8 * i, 8), 2);
                }
                return bytes;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("BinaryStringToByteArray() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("BinaryStringToByteArray() throwed an ArgumentException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("BinaryStringToByteArray() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("BinaryStringToByteArray() throwed an OverflowException", ex);
            }
        }

        public string ByteArrayToString(byte[] array)
        {
            try
            {
                // Decodes the whole array as UTF-8. Byte sequences that are not valid UTF-8 become
                // replacement characters instead of raising an error.
                return Encoding.UTF8.GetString(array, 0, array.Length);
            }
            catch (OverflowException ex)
            {
                throw new Exception("ByteArrayToString() throwed an OverflowException", ex);
            }
        }

        public int ByteArrayToInt(byte[] array)
        {
            try
            {
                // { 0x01, 0x2C } expands to "0000000100101100", which reads as 300. A base-2
                // string of exactly 32 digits is read as two's complement, so four bytes whose top
                // bit is set give a negative number.
                var buffer = ByteArrayToBinaryString(array);
                // Reads the whole array as one unsigned big-endian number. More than 31
                // significant bits cannot fit an int, and an empty array makes Convert throw.
                return Convert.ToInt32(buffer.Substring(0, buffer.Length), 2);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("ByteArrayToInt() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("ByteArrayToInt() throwed an ArgumentException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("ByteArrayToInt() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("ByteArrayToInt() throwed an OverflowException", ex);
            }
            catch (Exception ex)
            {
                // ByteArrayToBinaryString already wraps its own failures as plain Exception, and
                // they end up here. The original cause can therefore sit two InnerException levels
                // down.
                throw new Exception("ByteArrayToInt() throwed an Exception", ex);
            }
        }

        /// <summary>
        /// Used for flags stored in any number of bytes: { 0x00, 0x04 } gives true, and an empty
        /// array gives false because its binary string has no '1'.
        /// </summary>
        public bool ByteArrayToBool(byte[] array)
        {
            try
            {
                var buffer = ByteArrayToBinaryString(array);
                // The result is true when any bit is set.
                return buffer.IndexOf('1') >= 0;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("ByteArrayToBool() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("ByteArrayToBool() throwed an ArgumentNullException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("ByteArrayToBool() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("ByteArrayToBool() throwed an OverflowException", ex);
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArrayToBool() throwed an Exception", ex);
            }
        }

        public byte[] BoolToByteArray(bool boolValue)
        {
            // Writes a single byte, 1 for true and 0 for false, which ByteArrayToBool reads back
            // to the same value.
            return new byte[] { Convert.ToByte(boolValue) };
        }

        /// <summary>
        /// Example: StartIndex 3 with Length 2 copies answer bytes 3 and 4 into a new two-byte
        /// array, which the block then holds at index 0.
        /// </summary>
        public BaseBlock GetByteBlock(BaseBlock block, byte[] answerData)
        {
            try
            {
                // The block's Length and StartIndex are in bytes here, but they count bits inside
                // GetBlockInt and GetBlockBool.
                byte[] buffer = new byte[block.Length];
                // An answer too short for the block fails here. With StartIndex 15 and Length 4 on
                // a 17-byte answer, Array.Copy throws ArgumentException, which is wrapped below.
                Array.Copy(answerData, block.StartIndex, buffer, 0, block.Length);
                // The block passed in gets the new bytes and is also returned. BaseBlock is cast
                // to derived block types, so it is a class, and the caller's object and the
                // returned one are the same.
                block.ByteArray = buffer;
                return block;
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("GetByteBlock() throwed an ArgumentNullException", ex);
            }
            catch (RankException ex)
            {
                throw new Exception("GetByteBlock() throwed a RankException", ex);
            }
            catch (ArrayTypeMismatchException ex)
            {
                throw new Exception("GetByteBlock() throwed an ArrayTypeMismatchException", ex);
            }
            catch (InvalidCastException ex)
            {
                throw new Exception("GetByteBlock() throwed an InvalidCastException", ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("GetByteBlock() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("GetByteBlock() throwed an ArgumentException", ex);
            }
        }

        /// <summary>
        /// answerData must already be a string of binary digits, such as the output of
        /// ByteArrayToBinaryString or HexStringToBinaryString. Unlike the byte[] overload, it does
        /// not expand anything first.
        /// </summary>
        public BlockInt GetBlockInt(BlockInt block, string answerData)
        {
            try
            {
                // The field is read as unsigned with the most significant bit first; "0101" at the
                // given offset gives 5.
                block.Value = Convert.ToInt32(answerData.Substring(block.StartIndex, block.Length), 2);
                return block;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("GetBlockInt() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("GetBlockInt() throwed an ArgumentException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("GetBlockInt() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("GetBlockInt() throwed an OverflowException", ex);
            }
        }

        /// <summary>
        /// Example: for block bytes { 0xA3 }, StartIndex 0 with Length 4 reads "1010" and gives 10,
        /// and StartIndex 4 with Length 4 gives 3.
        /// </summary>
        public BlockInt GetBlockInt(BlockInt block, byte[] answerData)
        {
            try
            {
                // Expands the whole block for every field read, so a block's cost grows with its
                // number of fields.
                var buffer = ByteArrayToBinaryString(answerData);
                // A field that runs past the block's last bit makes Substring throw
                // ArgumentOutOfRangeException. Offsets never carry over into the next block.
                block.Value = Convert.ToInt32(buffer.Substring(block.StartIndex, block.Length), 2);
                return block;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("GetBlockInt() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentException ex)
            {
                throw new Exception("GetBlockInt() throwed an ArgumentException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("GetBlockInt() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("GetBlockInt() throwed an OverflowException", ex);
            }
            catch (Exception ex)
            {
                // Failures wrapped by ByteArrayToBinaryString are caught here and wrapped a second
                // time.
                throw new Exception("GetBlockInt() throwed an Exception", ex);
            }
        }

        public BlockBool GetBlockBool(BlockBool block, string answerData)
        {
            try
            {
                // The digits are parsed as a decimal number, not as binary, and any non-zero
                // result counts as true. So "0" gives false while "1" and "10" give true. An
                // eleven-digit field such as "10000000000" is too large for int.Parse and
                // overflows.
                block.Value = Convert.ToBoolean(int.Parse(answerData.Substring(block.StartIndex, block.Length)));
                return block;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("GetBlockBool() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("GetBlockBool() throwed an ArgumentNullException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("GetBlockBool() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("GetBlockBool() throwed an OverflowException", ex);
            }
        }

        public BlockBool GetBlockBool(BlockBool block, byte[] answerData)
        {
            try
            {
                var buffer = ByteArrayToBinaryString(answerData);
                // Example: block byte 0x40 with StartIndex 1 and Length 1 reads "1" and gives
                // true. A zero Length gives an empty substring, which int.Parse rejects with
                // FormatException.
                block.Value = Convert.ToBoolean(int.Parse(buffer.Substring(block.StartIndex, block.Length)));
                return block;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("GetBlockBool() throwed an ArgumentOutOfRangeException", ex);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("GetBlockBool() throwed an ArgumentNullException", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("GetBlockBool() throwed a FormatException", ex);
            }
            catch (OverflowException ex)
            {
                throw new Exception("GetBlockBool() throwed an OverflowException", ex);
            }
            catch (Exception ex)
            {
                throw new Exception("GetBlockBool() throwed an Exception", ex);
            }
        }

        /// <summary>
        /// The result is always within 0..15 because only four bits survive the mask.
        /// </summary>
        public int Convert4BitsToInteger(byte inputByte, bool upperBits = false)
        {
            // upperBits selects the high nibble; for 0xA3, true gives 10 and false gives 3.
            return upperBits ? (inputByte & 0xF0) >> 4 : (inputByte & 0x0F);
        }

        /// <summary>
        /// The nibble is scaled by 2 to the power of -decimalLength. A negative decimalLength
        /// scales up, so nibble 3 with decimalLength -1 gives 6.
        /// </summary>
        public double Convert4BitsToDouble(byte inputByte, int decimalLength, bool upperBits = false)
        {
            // A fixed-point nibble with decimalLength fractional bits; nibble 6 with decimalLength
            // 2 gives 1.5.
            return (upperBits ? (inputByte & 0xF0) >> 4 : (inputByte & 0x0F)) * Math.Pow(2, -decimalLength);
        }

        /// <summary>
        /// The result lies between 0 and 255 times 2 to the power of -decimalLength. With
        /// decimalLength 0 the byte value comes back unchanged.
        /// </summary>
        public double ConvertByteToDouble(byte inputByte, int decimalLength)
        {
            // An unsigned fixed-point byte; 200 with decimalLength 3 gives 25.0.
            return Convert.ToInt32(inputByte) * Math.Pow(2, -decimalLength);
        }

        /// <summary>
        /// Builds the lookup table once per instance. The field is readonly, so after construction
        /// the table is only read.
        /// </summary>
        public AnswerParserUtils()
        {
            var hexBinaryLookup = new Dictionary<char, string>();
            hexBinaryLookup.Add('0', "0000");
            hexBinaryLookup.Add('1', "0001");
            hexBinaryLookup.Add('2', "0010");
            hexBinaryLookup.Add('3', "0011");
            hexBinaryLookup.Add('4', "0100");
            hexBinaryLookup.Add('5', "0101");
            hexBinaryLookup.Add('6', "0110");
            hexBinaryLookup.Add('7', "0111");
            hexBinaryLookup.Add('8', "1000");
            hexBinaryLookup.Add('9', "1001");
            hexBinaryLookup.Add('a', "1010");
            hexBinaryLookup.Add('b', "1011");
            hexBinaryLookup.Add('c', "1100");
            hexBinaryLookup.Add('d', "1101");
            hexBinaryLookup.Add('e', "1110");
            hexBinaryLookup.Add('f', "1111");
            this._hexCharacterToBinary = hexBinaryLookup;
        }
    }
}
