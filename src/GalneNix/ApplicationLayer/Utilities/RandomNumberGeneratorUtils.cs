/*
 * Produces six random bytes: each call creates a new System.Random and fills a fresh array with
 * NextBytes.
 */
using System;
namespace GalneNix.ApplicationLayer.Utilities
{
    public class RandomNumberGeneratorUtils
    {
        public RandomNumberGeneratorUtils()
        {
        }
        public byte[] GetRandomNumberInByteArray(){
            byte[] randomByte = new byte[6];
            var random = new System.Random();
            random.NextBytes(randomByte);
            return randomByte;
        }
    }
}
