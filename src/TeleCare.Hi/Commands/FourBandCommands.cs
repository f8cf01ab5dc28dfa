/*
 * Holds four lookup tables, one per equalizer band, that turn an integer band setting into the
 * command that writes it. Every table uses the same eight keys, from -12 to 9 in steps of 3. Each
 * maps them in ascending order to Value1 through Value8 of its band's command type. A caller picks
 * the table for the band and looks the setting up; values between steps or outside the range have
 * no entry.
 */
using System.Collections.Generic;
using ARC.Core;

namespace TeleCare.Hi.Commands
{
    public static class FourBandCommands
    {

        /// <summary>
        /// Band 1 table: key 0 gives WriteRW_EqualizerBand1Value5 and key 9 gives Value8. Reading a
        /// missing key such as 1 or 12 through the indexer throws KeyNotFoundException, so use
        /// TryGetValue when the input is not already on a step.
        /// </summary>
        public static readonly Dictionary<int, CommandEqualizerBand1> CommandEqualizerBand1Dictionary = new Dictionary
            <int, CommandEqualizerBand1>
        {            
            {-12 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value1},
            {-9 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value2},
            {-6 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value3},
            {-3 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value4},
            {0 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value5},
            {3 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value6},
            {6 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value7},
            {9 , CommandEqualizerBand1.WriteRW_EqualizerBand1Value8}
        };

        /// <summary>
        /// Band 2 table, with the same keys and the same key-to-slot order as band 1.
        /// </summary>
        public static readonly Dictionary<int, CommandEqualizerBand2> CommandEqualizerBand2Dictionary = new Dictionary
            <int, CommandEqualizerBand2>
        {            
            {-12 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value1},
            {-9 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value2},
            {-6 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value3},
            {-3 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value4},
            {0 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value5},
            {3 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value6},
            {6 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value7},
            {9 , CommandEqualizerBand2.WriteRW_EqualizerBand2Value8}
        };

        /// <summary>
        /// Band 3 table: -12 maps to Value1, the lowest slot, as in the other three bands.
        /// </summary>
        public static readonly Dictionary<int, CommandEqualizerBand3> CommandEqualizerBand3Dictionary = new Dictionary
            <int, CommandEqualizerBand3>
        {
            {-12 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value1},
            {-9 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value2},
            {-6 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value3},
            {-3 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value4},
            {0 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value5},
            {3 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value6},
            {6 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value7},
            {9 , CommandEqualizerBand3.WriteRW_EqualizerBand3Value8}
        };

        /// <summary>
        /// Band 4 table. The fields are readonly, but the dictionaries themselves can still change,
        /// so an Add or Remove anywhere changes lookups for every caller.
        /// </summary>
        public static readonly Dictionary<int, CommandEqualizerBand4> CommandEqualizerBand4Dictionary = new Dictionary
            <int, CommandEqualizerBand4>
        {
            {-12 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value1},
            {-9 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value2},
            {-6 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value3},
            {-3 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value4},
            {0 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value5},
            {3 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value6},
            {6 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value7},
            {9 , CommandEqualizerBand4.WriteRW_EqualizerBand4Value8}
        };
    }
}
