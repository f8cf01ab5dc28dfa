/*
 * Normalises four-band equalizer values by clamping each band's level to the range -12 to 9 and
 * then moving it to a multiple of 3. GetNormalisedFourBandValues walks the input once and writes
 * the results into a new dictionary with the same keys. ConvertBandValue maps each value on its
 * own, so one band never affects another.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Core.BusinessLayer.Commands;



namespace GalneNix.ApplicationLayer.Utilities
{
    public class FourBandEqualizerUtils
    {
        public FourBandEqualizerUtils()
        {
        }

        public IDictionary<EnumFourBandEqualizer, int> GetNormalisedFourBandValues(IDictionary<EnumFourBandEqualizer, int> fourBand)
        {
            var fourBandEqualizer = new Dictionary<EnumFourBandEqualizer, int>();
            // An empty input gives back a new empty dictionary, and the input dictionary itself is
            // never modified.
            if (fourBand.Count > 0)
            {
                foreach (KeyValuePair<EnumFourBandEqualizer, int> band in fourBand)
                {
                    fourBandEqualizer.Add(band.Key, ConvertBandValue(band.Value));
                }
            }
            return fourBandEqualizer;
        }

        private int ConvertBandValue(int bandValue)
        {
            int correctedBandValue = 0;
            if (bandValue > 9)
            {
                correctedBandValue = 9;
            }
            else if (bandValue < -12)
            {
                correctedBandValue = -12;
            }
            else
            {
                // C# remainder takes the sign of the dividend, so negative values land in the -1
                // and -2 cases. Worked values: 7 becomes 6, 8 becomes 9, -7 becomes -6 and -8
                // becomes -9, while 9 and -12 stay as they are.
                switch (bandValue % 3)
                {
                    case 0:
                        correctedBandValue = bandValue;
                        break;
                    case 1:
                        correctedBandValue = bandValue - 1;
                        break;
                    case 2:
                        correctedBandValue = bandValue + 1;
                        break;
                    case -1:
                        correctedBandValue = bandValue + 1;
                        break;
                    case -2:
                        correctedBandValue = bandValue - 1;
                        break;
                        
                }
            }

            return correctedBandValue;
        }
    }
}
