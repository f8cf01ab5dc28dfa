// Stand-in for Plugin.BLE's Plugin.BLE.Abstractions.Extensions namespace (TeleCare.Hi imports it and uses none of
// its members). The stand-in's own hex helper lives here so that the namespace exists.
using System;
using System.Text;

namespace Plugin.BLE.Abstractions.Extensions
{
    internal static class Hex
    {
        /// <summary>"95 02-0A:ff" gives { 0x95, 0x02, 0x0A, 0xFF }; spaces, '-' and ':' only separate. Null or "" gives no bytes.</summary>
        public static byte[] Parse(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }
            var digits = new StringBuilder(hex.Length);
            foreach (char c in hex)
            {
                if (c == ' ' || c == '-' || c == ':' || c == '\t')
                {
                    continue;
                }
                if (!Uri.IsHexDigit(c))
                {
                    throw new FormatException("'" + hex + "' is not a hex string");
                }
                digits.Append(c);
            }
            if (digits.Length % 2 != 0)
            {
                throw new FormatException("'" + hex + "' has an odd number of hex digits");
            }
            var bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(digits.ToString(2 * i, 2), 16);
            }
            return bytes;
        }

        /// <summary>{ 0x95, 0x02 } gives "9502".</summary>
        public static string Format(byte[] bytes)
        {
            return bytes == null ? string.Empty : Convert.ToHexString(bytes);
        }
    }
}
