/*
 * Generates random 16-character passwords and saves or reads the user name and password in the
 * local value store. Every password contains at least one digit, one lowercase letter and one
 * uppercase letter, each at one of three distinct random positions. All other positions are drawn
 * from the full 62-character set. Randomness comes from a nested Random subclass backed by a
 * cryptographic generator.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Telravio.Core.Services;

namespace GalneNix.Services
{
    public class CredentialService : ICredentialService
    {
        private const int PasswordLength = 16;

        private readonly ILocalValueStoreService _localValueStore;

        public CredentialService(ILocalValueStoreService localValueStore)
        {
            _localValueStore = localValueStore;
        }

        public string GeneratePassword()
        {
            var upperChars = "abcdefghijklmnopqrstuvwxyz".ToUpperInvariant();
            var allChars = "0123456789" + "abcdefghijklmnopqrstuvwxyz" + upperChars;

            var random = new SecureRandom();

            // The order of the returned list matters: index 0 is the digit slot, index 1 the
            // lowercase slot and index 2 the uppercase slot. For example, [5, 0, 12] puts a digit
            // at 5, a lowercase letter at 0 and an uppercase letter at 12.
            var requiredPositions = GetRandomPositionsForRequiredCharacters(PasswordLength);

            var result = "";
            for (var i = 0; i < PasswordLength; i++)
            {
                if (requiredPositions.Contains(i))
                {
                    // IndexOf maps the character position back to its slot role in the list.
                    var positionInRequiredChars = requiredPositions.IndexOf(i);
                    if (positionInRequiredChars == 0)
                    {
                        result += "0123456789".Substring(random.Next("0123456789".Length), 1);
                    }
                    else if (positionInRequiredChars == 1)
                    {
                        result +=
                            "abcdefghijklmnopqrstuvwxyz".Substring(
                                random.Next("abcdefghijklmnopqrstuvwxyz".Length), 1);
                    }
                    else
                    {
                        result += upperChars.Substring(random.Next(upperChars.Length), 1);
                    }
                }
                else
                {
                    result += allChars.Substring(random.Next(allChars.Length), 1);
                }
            }

            return result;
        }

        private IList<int> GetRandomPositionsForRequiredCharacters(int numberOfCharsInResultString)
        {
            var rnd = new SecureRandom();
            var result = new List<int>();
            
            int i = 0;
            // Draws until three distinct positions are collected; a repeated draw is discarded
            // without advancing i. The argument must therefore be at least 3, or the loop cannot
            // finish.
            do
            {
                int pos = rnd.Next(numberOfCharsInResultString);
                if (result.Contains(pos))
                {
                    // this pos is already used, going on with while loop, looking for another one
                    continue;
                }
                
                result.Add(pos);
                i++;
                
            } while (i < 3);

            return result;
        }

        /// <summary>
        /// Only Next(int) is overridden here; every other Random member keeps the base class's
        /// behaviour.
        /// </summary>
        private sealed class SecureRandom : Random
        {
            public override int Next(int maxValue)
            {
                // Zero, one and negative bounds return 0 without touching the generator.
                if (maxValue <= 1)
                {
                    return 0;
                }

                var bytes = new byte[4];
                // Uses rejection sampling. Limit is the largest multiple of maxValue that fits in
                // a uint, and draws at or above it are repeated, so the modulo below is unbiased.
                // For example, with maxValue 10: uint.MaxValue % 10 is 5, limit is 4294967290, and
                // only the six highest values are redrawn.
                var limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
                uint value;
                using (var rng = RandomNumberGenerator.Create())
                {
                    do
                    {
                        rng.GetBytes(bytes);
                        value = BitConverter.ToUInt32(bytes, 0);
                    } while (value >= limit);
                }

                return (int)(value % (uint)maxValue);
            }
        }

        public void SaveCredentials(string userId, string password)
        {
            _localValueStore.StoreStringValue("UserName", userId);
            _localValueStore.StoreStringValue("UserPassword", password);
        }

        /// <summary>
        /// Uses the same keys as SaveCredentials; values are whatever the store returns for those
        /// keys.
        /// </summary>
        public Dictionary<string, string> GetCredentials()
        {
            var result = new Dictionary<string, string>
            {
                {"UserName", _localValueStore.ReadStringValue("UserName")},
                {"UserPassword", _localValueStore.ReadStringValue("UserPassword")}
            };

            return result;
        }
    }
}
