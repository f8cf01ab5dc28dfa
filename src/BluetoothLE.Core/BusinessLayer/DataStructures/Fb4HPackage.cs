/*
 * Carries one decoded Fb4H record: a counter and raw class and own-voice counts as integers, with
 * wind and level values as doubles.
 */
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// Holds one Fb4H statistics record for one side. ToString lists every field except Side.
    /// </summary>
    public class Fb4HPackage
    {
        /// <summary>
        /// Side is left out of ToString, so the log output of two packages doesn't show which side
        /// each came from.
        /// </summary>
        public EnumEarSide Side { get; set; }

        public int OperationTimeCounter { get; set; }

        public int OwnVoiceRaw { get; set; }

        public double Wind { get; set; }

        /// <summary>
        /// Class fields run from 6 down to 1, here and in ToString.
        /// </summary>
        public int Class6Raw { get; set; }

        public int Class5Raw { get; set; }

        public int Class4Raw { get; set; }

        public int Class3Raw { get; set; }

        public int Class2Raw { get; set; }

        public int Class1Raw { get; set; }

        public double LevelMax { get; set; }

        public double LevelMean { get; set; }

        /// <summary>
        /// The printed labels MaxLevel and AverageLevel stand for LevelMax and LevelMean.
        /// </summary>
        public override string ToString()
        {
            // Each field starts a new line after the header; the doubles print with the current
            // culture's formatting, so the decimal separator can vary.
            return "Fb4HPackageDto: "
                   + "\nOperationTimeCounter = " + OperationTimeCounter
                   + "\nOwnVoiceRaw = " + OwnVoiceRaw
                   + "\nWind = " + Wind
                   + "\nClass6Raw = " + Class6Raw
                   + "\nClass5Raw = " + Class5Raw
                   + "\nClass4Raw = " + Class4Raw
                   + "\nClass3Raw = " + Class3Raw
                   + "\nClass2Raw = " + Class2Raw
                   + "\nClass1Raw = " + Class1Raw
                   + "\nMaxLevel = " + LevelMax
                   + "\nAverageLevel = " + LevelMean;
        }
    }
    
}
