/*
 * Removes the last occurrence of a substring from a text, returning the text unchanged when the
 * substring is absent and an empty string for null text.
 */
using Telravio.Core.Logging;
using System;

namespace GalneNix.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveLastOccuranceOfString(this string text, string character)
        {
            if (text == null)
            {
                return string.Empty;
            }

            if (text.Length < 1 || text == string.Empty)
            {
                return text;
            }

            try
            {
                var firstIndex = text.LastIndexOf(character);
                if (firstIndex < 0)
                {
                    return text;
                }
                else
                {
                    // For example, "a,b,c" with "," finds index 3 and removes one character,
                    // giving "a,bc".
                    return text.Remove(firstIndex, character.Length);
                }
            }
            catch(Exception error)
            {
                // A null substring makes LastIndexOf throw. The exception is logged here and the
                // text comes back unchanged.
                Log.Exception(error);
                return text;
            }
        }
    }
}
