/*
 * Holds a status snapshot for one hearing-aid side, split into small section classes that each
 * copy themselves field by field. ActiveProgramInfo.Clone starts from a shallow MemberwiseClone
 * and then swaps each section for that section's own copy. The section Clone methods are internal,
 * so the top-level Clone is the public way to copy and depends on each section's Clone listing all
 * of its properties. ToString joins text from the sections in a fixed order. Construction sets
 * only Id, so callers must assign the sections before calling Clone or ToString.
 */
using System;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo
{
    /// <summary>
    /// Snapshot of one hearing aid's status, grouped into sections that each carry their own Clone.
    /// </summary>
    public class ActiveProgramInfo
    {
        /// <summary>
        /// A clone keeps this same Id, because MemberwiseClone runs no constructor. Matching Ids
        /// therefore tie a copy to its source rather than marking a new snapshot.
        /// </summary>
        public Guid Id { get; set; }
        public EnumEarSide Side { get; set; }

        /// <summary>
        /// Each instance gets a fresh Id, so two snapshots of the same side are still told apart.
        /// </summary>
        public ActiveProgramInfo()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// MemberwiseClone copies Id and Side as they are, then each section is replaced with its
        /// own copy so edits to the copy never reach the source snapshot. Every section must be
        /// non-null here, or Clone throws NullReferenceException.
        /// </summary>
        public ActiveProgramInfo Clone()
        {
            // The shallow copy's section properties still point at the source's section objects,
            // so every line below is needed. A section property added to the class but not
            // replaced here would be shared, and edits through the copy would show up in the
            // source.
            var copy = (ActiveProgramInfo) MemberwiseClone();
            // UserControl is copied through DeepCopy rather than a Clone method like the other
            // sections.
            copy.UserControl = copy.UserControl.DeepCopy();
            copy.PowerManagement = copy.PowerManagement.Clone();
            copy.Classifier = copy.Classifier.Clone();
            copy.AudioStreamingSource = copy.AudioStreamingSource.Clone();
            copy.SystemSounds = copy.SystemSounds.Clone();
            copy.FineTuning = copy.FineTuning.Clone();
            copy.AudioLevel = copy.AudioLevel.Clone();
            copy.OperationTime = copy.OperationTime.Clone();
            copy.TeleAudiology = copy.TeleAudiology.Clone();
            copy.Arc = copy.Arc.Clone();
            return copy;
        }

        /// <summary>
        /// These properties stay null until a caller assigns them, because the constructor sets
        /// only Id.
        /// </summary>
        public UserControl UserControl { get; set; }
        public PowerManagement PowerManagement { get; set; }
        public Classifier Classifier { get; set; }
        public AudioStreamingSource AudioStreamingSource { get; set; }
        public SystemSounds SystemSounds { get; set; }
        public FineTuning FineTuning { get; set; }
        public AudioLevels AudioLevel { get; set; }
        public OperationTime OperationTime { get; set; }
        public TeleAudiology TeleAudiology { get; set; }
        public Arc Arc { get; set; }

        /// <summary>
        /// Reads every section, so it throws if any section is null. The SystemSounds part has no
        /// separators between its fields, so its values run together on one line.
        /// </summary>
        public override string ToString()
        {
            // Each section string ends in a newline and the next one mostly begins with one, which
            // leaves blank lines. For example, PowerManagement's trailing newline followed by
            // Classifier's leading one leaves an empty line between the two blocks.
            string result = "CurrentVcPosition = " + UserControl.CurrentVcPosition +
                            "\nCurrentProgram = " + UserControl.CurrentProgram +
                            "\nStandBy = " + UserControl.StandBy +
                            "\nSoundBalance = " + UserControl.SoundBalance +
                            "\nAudioShoeDetected = " + UserControl.AudioShoeDetected +
                            "\nTCoilDetected = " + UserControl.TCoilDetected +
                            "\nMixMode = " + UserControl.MixMode +
                            "\nTinnitusVc = " + UserControl.TinnitusVc +
                            "\nIntelliZoom = " + UserControl.IntelliZoom +
                            "\nReceiverMuted = " + UserControl.ReceiverMuted +
                            "\nMicMuted = " + UserControl.MicMuted +
                            "\n";
            string powerManagement = "BatteryStatus = " + PowerManagement.BatteryStatus +
                                     "\nLowBatteryInterval = " + PowerManagement.LowBatteryInterval +
                                     "\n";
            string classifier = "\nClassifierValue = " + Classifier.ClassifierValue +
                                "\nFb4hNewData = " + Classifier.Fb4HNewData +
                                "\n";
            string audioStreamingSource = "\nAudioStreamingSource = " + AudioStreamingSource.AudioStreamingSourceValue +
                                          "\n";
            // The fields are printed in a different order from their declarations, and nothing
            // separates them. For HpChange true and VcScChange false the text starts "HpChange =
            // TrueVcScChange = False", and PowerOnOff comes sixth.
            string systemSounds = "HpChange = " + SystemSounds.HpChange +
                                  "VcScChange = " + SystemSounds.VcScChange +
                                  "VcScUpDownLimit = " + SystemSounds.VcScUpDownLimit +
                                  "VcScDefault = " + SystemSounds.VcScDefault +
                                  "IZoomUpDownLimit = " + SystemSounds.IzoomUpDownLimit +
                                  "PowerOnOff = " + SystemSounds.PowerOnOff +
                                  "LowBattery = " + SystemSounds.LowBattery;
            string fineTuning = "\nGain = " + FineTuning.Gain +
                                "\nSoundBalance = " + FineTuning.SoundBalance +
                                "\n";
            string audioLevels = "\nCrossLevel = " + AudioLevel.CrossLevel +
                                 "\nMicrophoneAttenuation = " + AudioLevel.MicrophoneAttenuation +
                                 "\n";
            string operationTime = "\nOperationTime = " + OperationTime.OperationTimeValue +
                                   "\n";
            string teleAudiology = "\nGainBand1 = " + TeleAudiology.GainBand1 +
                                   "\nGainBand2 = " + TeleAudiology.GainBand2 +
                                   "\nGainBand3 = " + TeleAudiology.GainBand3 +
                                   "\nGainBand4 = " + TeleAudiology.GainBand4 +
                                   "\n";
            // Arc, Id and Side are not read here, so they never appear in the text, and a null Arc
            // does not affect this method.
            return result + powerManagement + classifier + audioStreamingSource + systemSounds + fineTuning +
                   audioLevels + operationTime + teleAudiology;
        }
    }

    /// <summary>
    /// Holds only int properties, so the object-initializer copy in Clone is complete. A
    /// reference-type property added later would need its own copy step there.
    /// </summary>
    public class PowerManagement
    {
        public int BatteryStatus { get; set; }
        public int LowBatteryInterval { get; set; }

        internal PowerManagement Clone()
        {
            return new PowerManagement
            {
                BatteryStatus = BatteryStatus,
                LowBatteryInterval = LowBatteryInterval
            };
        }
    }

    /// <summary>
    /// ClassifierValue and the Fb4HNewData flag are copied together, so a clone keeps both as they
    /// were at copy time.
    /// </summary>
    public class Classifier
    {
        public int ClassifierValue { get; set; }
        public Boolean Fb4HNewData { get; set; }

        internal Classifier Clone()
        {
            return new Classifier
            {
                ClassifierValue = ClassifierValue,
                Fb4HNewData = Fb4HNewData
            };
        }
    }


    public class AudioStreamingSource
    {
        /// <summary>
        /// An enum value, so assigning it in Clone copies the value itself.
        /// </summary>
        public EnumAudioStreamingSource AudioStreamingSourceValue { get; set; }

        internal AudioStreamingSource Clone()
        {
            return new AudioStreamingSource
            {
                AudioStreamingSourceValue = AudioStreamingSourceValue
            };
        }
    }

    /// <summary>
    /// Clone copies each flag one by one; keep it in step when adding a sound.
    /// </summary>
    public class SystemSounds
    {
        public Boolean HpChange { get; set; }
        public Boolean PowerOnOff { get; set; }
        public Boolean VcScChange { get; set; }
        public Boolean VcScUpDownLimit { get; set; }
        public Boolean VcScDefault { get; set; }
        public Boolean IzoomUpDownLimit { get; set; }
        public Boolean LowBattery { get; set; }

        internal SystemSounds Clone()
        {
            return new SystemSounds
            {
                HpChange = HpChange,
                PowerOnOff = PowerOnOff,
                VcScChange = VcScChange,
                VcScUpDownLimit = VcScUpDownLimit,
                VcScDefault = VcScDefault,
                IzoomUpDownLimit = IzoomUpDownLimit,
                LowBattery = LowBattery
            };
        }
    }

    /// <summary>
    /// This SoundBalance is separate from UserControl.SoundBalance. ToString prints both under the
    /// same "SoundBalance" label, once in the first block and once in the fine-tuning block.
    /// </summary>
    public class FineTuning
    {
        public int Gain { get; set; }
        public int SoundBalance { get; set; }

        internal FineTuning Clone()
        {
            return new FineTuning
            {
                Gain = Gain,
                SoundBalance = SoundBalance
            };
        }
    }

    /// <summary>
    /// The ActiveProgramInfo property holding this section is named AudioLevel, in the singular,
    /// and ToString reads it through that name.
    /// </summary>
    public class AudioLevels
    {
        public int CrossLevel { get; set; }
        public int MicrophoneAttenuation { get; set; }

        internal AudioLevels Clone()
        {
            return new AudioLevels
            {
                CrossLevel = CrossLevel,
                MicrophoneAttenuation = MicrophoneAttenuation
            };
        }
    }

    public class OperationTime
    {
        /// <summary>
        /// ToString prints this value under the label "OperationTime", so the output does not show
        /// the property's own name.
        /// </summary>
        public int OperationTimeValue { get; set; }

        internal OperationTime Clone()
        {
            return new OperationTime
            {
                OperationTimeValue = OperationTimeValue
            };
        }
    }

    /// <summary>
    /// Each of the four bands is printed on its own line, in band order, as the last block of
    /// ToString.
    /// </summary>
    public class TeleAudiology
    {
        public int GainBand1 { get; set; }
        public int GainBand2 { get; set; }
        public int GainBand3 { get; set; }
        public int GainBand4 { get; set; }

        internal TeleAudiology Clone()
        {
            return new TeleAudiology
            {
                GainBand1 = GainBand1,
                GainBand2 = GainBand2,
                GainBand3 = GainBand3,
                GainBand4 = GainBand4
            };
        }
    }

    /// <summary>
    /// The acoustic (ARC) pairing address the hearing aid reports; 0 means none is set.
    /// </summary>
    public class Arc
    {
        /// <summary>
        /// A single byte, so the value ranges from 0 to 255. Clone copies it by value, and ToString
        /// does not print it.
        /// </summary>
        public byte ArcAddress { get; set; }

        internal Arc Clone()
        {
            return new Arc
            {
                ArcAddress = ArcAddress
            };
        }
    }
}
