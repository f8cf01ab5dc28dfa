using System;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Sets the gains of the four equalizer bands. Each gain (dB) is clamped to -12..9 and sent as its
    /// step 0..7 in steps of 3 dB (-12 dB is 0, 0 dB is 4, 9 dB is 7): band 1 in Value1, band 2 in
    /// Value2, band 3 in Value3 and band 4 in Value4, so the last two bytes of the frame read
    /// (band 4, band 3) and (band 2, band 1), one nibble each. A band missing from the dictionary is
    /// sent as 0 dB. Command id 0x02 of the sound balance classifier, the other tone control.
    /// </summary>
    public class FourBandEqualizerCommand : BleCommand
    {
        private const int MinimumGain = -12;
        private const int MaximumGain = 9;
        private const int GainStep = 3;

        public FourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBandValues, EnumEarSide hiSide)
            : base(fourBandValues, hiSide)
        {
            Value1 = GetStep(fourBandValues, EnumFourBandEqualizer.Band1);
            Value2 = GetStep(fourBandValues, EnumFourBandEqualizer.Band2);
            Value3 = GetStep(fourBandValues, EnumFourBandEqualizer.Band3);
            Value4 = GetStep(fourBandValues, EnumFourBandEqualizer.Band4);
            CommandId = 0x02;
            Classifier = EnumCommandClassifier.SoundBalance;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.AdvancedControlCommand;
            Operation = EnumBleOperation.Write;
        }

        private static byte GetStep(IDictionary<EnumFourBandEqualizer, int> fourBandValues, EnumFourBandEqualizer band)
        {
            int gain;
            if (fourBandValues == null || !fourBandValues.TryGetValue(band, out gain))
            {
                gain = 0;
            }
            gain = Math.Max(MinimumGain, Math.Min(MaximumGain, gain));
            return (byte)Math.Round((gain - MinimumGain) / (double)GainStep, MidpointRounding.AwayFromZero);
        }
    }
}
