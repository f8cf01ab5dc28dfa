using System;
using System.Linq;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    public static class Extensions
    {
        /// <summary>
        /// Converts a byte array (maximum of 4-byte) to int32
        /// </summary>
        /// <returns>The int32 safe.</returns>
        /// <param name="byteValue">Byte value.</param>
        public static int ToInt32Safe(byte[] byteValue)
        {
            if(byteValue.Length > 4)
            {
                throw new ArgumentOutOfRangeException("byteValue", "Int32 cannot be larger than 4 bytes. Please check byteValue");
            }
            var byteArray = new byte[4];
            // Index 4 is read as well, but ElementAtOrDefault returns 0 there, so nothing is
            // written past the end of the 4-byte buffer.
            for (var i = 0; i <= 4; i++)
            {
                var val = byteValue.ElementAtOrDefault(i);
                // Skipping zero bytes changes nothing, because the buffer already starts as all
                // zeros.
                if (val != 0x0)
                {
                    byteArray[i] = val;
                }
            }
            // Byte order follows the platform; on little-endian devices { 0x01, 0x02 } gives
            // 0x0201 = 513.
            return BitConverter.ToInt32(byteArray, 0);
        }

        /// <summary>
        /// Converts a HexString to byte-array
        /// https://stackoverflow.com/questions/12378832/conversion-from-hex-string-to-byte-array/48126702#48126702
        /// </summary>
        /// <returns>The <see cref="T:byte[]"/>.</returns>
        /// <param name="HexString">Hex string.</param>
        public static byte[] HexStringToByteArray(string HexString)
        {
            // An odd length makes the last Substring run past the end and throw, and any non-hex
            // pair makes Convert.ToByte throw.
            int len = HexString.Length;
            byte[] data = new byte[len / 2];
            for (int i = 0; i < len; i += 2)
            {
                // For example, "0AFF" becomes { 0x0A, 0xFF }.
                data[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
            }
            return data;
        }
    }
}
