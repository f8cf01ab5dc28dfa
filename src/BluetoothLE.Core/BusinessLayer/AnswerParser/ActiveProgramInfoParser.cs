/*
 * Decodes an active-program status answer into the DataStructures.ActiveProgramInfo model. The V6
 * entry point reuses the complete V5 result and then patches it. One ActiveProgramInfoBlock
 * carries the state between passes: it is filled with raw byte blocks, passed by ref through one
 * decode helper per block, returned, and then read by one Get helper per model part. All bit and
 * byte extraction is delegated to the injected AnswerParserUtils, so this class only fixes which
 * fields exist, whether each is an int or a bool, and the order of the passes. After the copy, two
 * volume values are inverted and the V6-only fields are reset before logging.
 */
using System;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// Turns one active-program status answer into a DataStructures.ActiveProgramInfo in three passes:
    /// slice the byte blocks, decode the bit fields inside each block, then copy the decoded values
    /// into the model.
    /// </summary>
    public class ActiveProgramInfoParser
    {
        /// <summary>
        /// Shared log tag for the V5 summary line and the extra V6 line, so one V6 parse writes two
        /// entries under it.
        /// </summary>
        private const string LogTag = "ActiveProgramInfoParser";

        /// <summary>
        /// Layout of the V6 characteristic (firmware 6.x and 7.x): bytes 0 to 16 are the V5 block
        /// (ActiveProgramInfoBlock), then byte 17 is the ARC (acoustic pairing) address, byte 18 the
        /// SLNF state (EnumSpatialConfigStatus: 0 inactive, 1 front, 2 back, 3 left, 4 right) and
        /// byte 19 bit 0 the Nele state. A shorter answer of at least 17 bytes leaves the missing
        /// ones at ARC 0, SLNF -1 (not reported) and Nele off, as V5 does.
        /// </summary>
        private const int ArcAddressIndex = 17;
        private const int SlnfIndex = 18;
        private const int NeleIndex = 19;
        private const int SlnfNotReported = -1;
        /// <summary>
        /// Both collaborators are stored unchecked. A null one fails at its first use, and that use
        /// falls inside the try of ParseActiveProgramInfo, so it reaches callers as an
        /// AnswerParserException.
        /// </summary>
        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;

        public ActiveProgramInfoParser(AnswerParserUtils answerParserUtils, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _logger = logger;
        }

        /// <summary>
        /// Returns the result as object, so callers must cast it to DataStructures.ActiveProgramInfo.
        /// Any failure in the three passes is rethrown as an AnswerParserException that keeps the
        /// cause's message.
        /// </summary>
        public object ParseActiveProgramInfo(byte[] answerData)
        {
            try
            {
                // Order matters: decoding reads the ByteArray of the blocks returned by this step,
                // and the model copy reads the Values that decoding sets.
                var actPrgInfoBlocks = GetActiveProgramInfoBlocks(answerData);
                // The result is reassigned because the decode helpers write into the ref
                // parameter, and that parameter is what ParseActiveProgramInfoBlock returns. This
                // keeps the decoded fields whether the block type is a class or a struct.
                actPrgInfoBlocks = ParseActiveProgramInfoBlock(actPrgInfoBlocks);
                var actPrgInfo = GetActiveProgramInfo(actPrgInfoBlocks);

                // The scale is turned round on the model, not in the blocks: raw 0 becomes 15, raw
                // 3 becomes 12 and raw 15 becomes 0. TinnitusVc gets the same treatment on the
                // next line. Both happen only here, so GetUserControl called on its own still
                // yields raw values.
                actPrgInfo.UserControl.CurrentVcPosition = 15 - actPrgInfo.UserControl.CurrentVcPosition;
                actPrgInfo.UserControl.TinnitusVc = 15 - actPrgInfo.UserControl.TinnitusVc;
                // V5 reports neither SLNF, Nele nor the ARC address.
                actPrgInfo.UserControl.Slnf = SlnfNotReported;
                // A fresh Arc replaces whatever the model held, so the returned result always has
                // an Arc object that ParseActiveProgramInfoV6 can write ArcAddress into without a
                // null check.
                actPrgInfo.Arc = new Arc();
                _logger.Log(LogTag, actPrgInfo.ToString());
                return actPrgInfo;
            }
            catch (Exception ex)
            {
                // Everything from slicing through logging sits in this try, so a failure in the
                // inversion or the log call also arrives as AnswerParserException. Only the
                // cause's message text is carried over, not the exception itself.
                throw new AnswerParserException("ParseActiveProgramInfo() throwed an AnswerParserException: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses the V5 block at the start of the answer, then the V6 bytes after it (see ArcAddressIndex).
        /// </summary>
        public object ParseActiveProgramInfoV6(byte[] answerData)
        {
            // No try here: wrapping already happens inside ParseActiveProgramInfo, so V5 failures
            // arrive as AnswerParserException. The direct cast holds because that method only ever
            // returns an ActiveProgramInfo.
            var actPrgInfo = (DataStructures.ActiveProgramInfo.ActiveProgramInfo)ParseActiveProgramInfo(answerData);
            // Each V6 byte is checked against the length on its own, so a partial answer gets what
            // it has: 18 bytes set ARC only, 19 bytes add SLNF, and Nele needs all 20.
            if (answerData.Length > ArcAddressIndex)
            {
                actPrgInfo.Arc.ArcAddress = answerData[ArcAddressIndex];
            }
            if (answerData.Length > SlnfIndex)
            {
                // The byte is copied as a value from 0 to 255 with no range check, so a value
                // outside the listed states passes through and overwrites the -1 marker.
                actPrgInfo.UserControl.Slnf = answerData[SlnfIndex];
            }
            if (answerData.Length > NeleIndex)
            {
                // Only bit 0 counts: 0x01 and 0x03 give true, 0x00 and 0x02 give false. When the
                // byte is missing, Nele keeps whatever the model held after the V5 parse, since
                // that parse never assigns it.
                actPrgInfo.UserControl.Nele = 0 != (answerData[NeleIndex] & 0x01);
            }
            // This line follows the V5 summary already logged inside ParseActiveProgramInfo;
            // fields missing from the answer show their V5 values here.
            _logger.Log(LogTag, "ArcAddress = " + actPrgInfo.Arc.ArcAddress + ", Slnf = " + actPrgInfo.UserControl.Slnf + ", Nele = " + actPrgInfo.UserControl.Nele);
            return actPrgInfo;
        }

        /// <summary>
        /// Each of the nine blocks is taken from the new ActiveProgramInfoBlock and passed with the
        /// whole answer to GetByteBlock. The object that comes back is cast to that block type and
        /// stored in the same slot. A mismatched cast throws InvalidCastException, which the caller
        /// turns into AnswerParserException.
        /// </summary>
        protected ActiveProgramInfoBlock GetActiveProgramInfoBlocks(byte[] answerData)
        {
            var buffer = new ActiveProgramInfoBlock();
            buffer.UserControl = (UserControlBlock)_answerParserUtils.GetByteBlock(buffer.UserControl, answerData);
            buffer.PowerManagement = (PowerManagementBlock)_answerParserUtils.GetByteBlock(buffer.PowerManagement, answerData);
            buffer.Classifier = (ClasifierBlock)_answerParserUtils.GetByteBlock(buffer.Classifier, answerData);
            buffer.AudioStreamingSources = (AudioStreamingSourcesBlock)_answerParserUtils.GetByteBlock(buffer.AudioStreamingSources, answerData);
            buffer.SystemSounds = (SystemSoundsBlock)_answerParserUtils.GetByteBlock(buffer.SystemSounds, answerData);
            buffer.Finetuning = (FineTuningBlock)_answerParserUtils.GetByteBlock(buffer.Finetuning, answerData);
            buffer.AudioLevel = (AudioLevelsBlock)_answerParserUtils.GetByteBlock(buffer.AudioLevel, answerData);
            buffer.OperationTime = (OperationTimeBlock)_answerParserUtils.GetByteBlock(buffer.OperationTime, answerData);
            buffer.TeleAudiology = (TeleAudiologyBlock)_answerParserUtils.GetByteBlock(buffer.TeleAudiology, answerData);
            return buffer;
        }

        /// <summary>
        /// Runs one decode helper per block, in the same block order as slicing. Each helper
        /// replaces a field descriptor with the one AnswerParserUtils returns for it from that
        /// block's ByteArray.
        /// </summary>
        protected ActiveProgramInfoBlock ParseActiveProgramInfoBlock(ActiveProgramInfoBlock actPrgInfoBlk)
        {
            ParseUserControlData(ref actPrgInfoBlk);
            ParsePowerManagementData(ref actPrgInfoBlk);
            ParseClassifierData(ref actPrgInfoBlk);
            ParseActiveAudioStreamingSourceData(ref actPrgInfoBlk);
            ParseSystemSoundsData(ref actPrgInfoBlk);
            ParseFineTuningData(ref actPrgInfoBlk);
            ParseAudioLevelsData(ref actPrgInfoBlk);
            ParseOperationTimeData(ref actPrgInfoBlk);
            ParseTeleAudiologyData(ref actPrgInfoBlk);
            return actPrgInfoBlk;
        }

        /// <summary>
        /// Reads only the decoded Value of each field, so it must run after
        /// ParseActiveProgramInfoBlock. Every model part is a new object filled with copied values,
        /// so later changes to the model, such as the volume inversion, leave the blocks as
        /// decoded.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.ActiveProgramInfo GetActiveProgramInfo(ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.ActiveProgramInfo
            {
                UserControl = GetUserControl(ref actPrgInfBlk),
                PowerManagement = GetPowerManagement(ref actPrgInfBlk),
                Classifier = GetClassifier(ref actPrgInfBlk),
                AudioStreamingSource = GetAudioStreamingSource(ref actPrgInfBlk),
                SystemSounds = GetSystemSounds(ref actPrgInfBlk),
                FineTuning = GetFineTuning(ref actPrgInfBlk),
                AudioLevel = GetAudioLevel(ref actPrgInfBlk),
                OperationTime = GetOperationTime(ref actPrgInfBlk),
                TeleAudiology = GetTeleAudiology(ref actPrgInfBlk)
            };
        }

        /// <summary>
        /// Copies raw values, including CurrentVcPosition and TinnitusVc before their inversion.
        /// Slnf, Nele and the ARC address are not part of this block; the two parse entry points
        /// set them.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.UserControl GetUserControl(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.UserControl
            {
                CurrentVcPosition = actPrgInfBlk.UserControl.CurrentVcPosition.Value,
                CurrentProgram = actPrgInfBlk.UserControl.CurrentProgram.Value,
                StandBy = actPrgInfBlk.UserControl.StandBy.Value,
                SoundBalance = actPrgInfBlk.UserControl.SoundBalance.Value,
                AudioShoeDetected = actPrgInfBlk.UserControl.AudioShoeDetected.Value,
                TCoilDetected = actPrgInfBlk.UserControl.TCoilDetected.Value,
                MixMode = actPrgInfBlk.UserControl.MixMode.Value,
                TinnitusVc = actPrgInfBlk.UserControl.TinnitusVc.Value,
                IntelliZoom = actPrgInfBlk.UserControl.IntelliZoom.Value,
                ReceiverMuted = actPrgInfBlk.UserControl.ReceiverMuted.Value,
                MicMuted = actPrgInfBlk.UserControl.MicMuted.Value
            };
        }

        /// <summary>
        /// Battery status and low-battery interval are copied as decoded; unlike the battery level
        /// in BatteryServiceParser, no rounding is applied.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.PowerManagement GetPowerManagement(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.PowerManagement
                {
                    BatteryStatus = actPrgInfBlk.PowerManagement.BatteryStatus.Value,
                    LowBatteryInterval = actPrgInfBlk.PowerManagement.LowBatteryInterval.Value
                };
        }

        /// <summary>
        /// The decoded Fb4HData flag lands in the model under the name Fb4HNewData.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.Classifier GetClassifier(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.Classifier
            {
                ClassifierValue = actPrgInfBlk.Classifier.Classifier.Value,
                Fb4HNewData = actPrgInfBlk.Classifier.Fb4HData.Value
            };
        }

        /// <summary>
        /// The decoded int is cast straight to EnumAudioStreamingSource. C# does not check enum
        /// casts, so a number with no named member passes through as an unnamed enum value instead
        /// of failing.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.AudioStreamingSource GetAudioStreamingSource(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.AudioStreamingSource
            {
                AudioStreamingSourceValue = (EnumAudioStreamingSource)actPrgInfBlk.AudioStreamingSources.AudioStreamingSource.Value
            };
        }

        /// <summary>
        /// Maps the seven sound flags one to one; the block's IZoomUpDownLimit goes into the
        /// model's IzoomUpDownLimit.
        /// </summary>
        protected DataStructures.ActiveProgramInfo.SystemSounds GetSystemSounds(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.SystemSounds
            {
                HpChange = actPrgInfBlk.SystemSounds.HpChange.Value,
                PowerOnOff = actPrgInfBlk.SystemSounds.PowerOnOff.Value,
                VcScChange = actPrgInfBlk.SystemSounds.VcScChange.Value,
                VcScUpDownLimit = actPrgInfBlk.SystemSounds.VcScUpDownLimit.Value,
                VcScDefault = actPrgInfBlk.SystemSounds.VcScDefault.Value,
                IzoomUpDownLimit = actPrgInfBlk.SystemSounds.IZoomUpDownLimit.Value,
                LowBattery = actPrgInfBlk.SystemSounds.LowBattery.Value
            };
        }

        protected DataStructures.ActiveProgramInfo.FineTuning GetFineTuning(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.FineTuning
            {
                Gain = actPrgInfBlk.Finetuning.Gain.Value,
                SoundBalance = actPrgInfBlk.Finetuning.SoundBalance.Value
            };
        }

        protected DataStructures.ActiveProgramInfo.AudioLevels GetAudioLevel(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.AudioLevels
            {
                CrossLevel = actPrgInfBlk.AudioLevel.CrossLevel.Value,
                MicrophoneAttenuation = actPrgInfBlk.AudioLevel.MicrophoneAttenuation.Value
            };
        }

        protected DataStructures.ActiveProgramInfo.OperationTime GetOperationTime(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.OperationTime()
            {
                OperationTimeValue = actPrgInfBlk.OperationTime.OperationTime.Value
            };
        }

        protected DataStructures.ActiveProgramInfo.TeleAudiology GetTeleAudiology(ref ActiveProgramInfoBlock actPrgInfBlk)
        {
            return new DataStructures.ActiveProgramInfo.TeleAudiology
            {
                GainBand1 = actPrgInfBlk.TeleAudiology.GainBand1.Value,
                GainBand2 = actPrgInfBlk.TeleAudiology.GainBand2.Value,
                GainBand3 = actPrgInfBlk.TeleAudiology.GainBand3.Value,
                GainBand4 = actPrgInfBlk.TeleAudiology.GainBand4.Value
            };
        }

        /// <summary>
        /// Reads eleven fields from the UserControl block's ByteArray. The helper chosen per field,
        /// GetBlockInt or GetBlockBool, decides whether it comes back as a number or a flag.
        /// </summary>
        protected void ParseUserControlData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.UserControl.CurrentVcPosition = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.CurrentVcPosition, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.CurrentProgram = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.CurrentProgram, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.StandBy = _answerParserUtils.GetBlockBool(actPrgInfoBlk.UserControl.StandBy, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.SoundBalance = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.SoundBalance, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.AudioShoeDetected = _answerParserUtils.GetBlockBool(actPrgInfoBlk.UserControl.AudioShoeDetected, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.TCoilDetected = _answerParserUtils.GetBlockBool(actPrgInfoBlk.UserControl.TCoilDetected, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.MixMode = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.MixMode, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.TinnitusVc = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.TinnitusVc, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.IntelliZoom = _answerParserUtils.GetBlockInt(actPrgInfoBlk.UserControl.IntelliZoom, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.ReceiverMuted = _answerParserUtils.GetBlockBool(actPrgInfoBlk.UserControl.ReceiverMuted, actPrgInfoBlk.UserControl.ByteArray);
            actPrgInfoBlk.UserControl.MicMuted = _answerParserUtils.GetBlockBool(actPrgInfoBlk.UserControl.MicMuted, actPrgInfoBlk.UserControl.ByteArray);
        }

        protected void ParsePowerManagementData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.PowerManagement.BatteryStatus = _answerParserUtils.GetBlockInt(actPrgInfoBlk.PowerManagement.BatteryStatus, actPrgInfoBlk.PowerManagement.ByteArray);
            actPrgInfoBlk.PowerManagement.LowBatteryInterval = _answerParserUtils.GetBlockInt(actPrgInfoBlk.PowerManagement.LowBatteryInterval, actPrgInfoBlk.PowerManagement.ByteArray);
        }

        protected void ParseClassifierData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.Classifier.Classifier = _answerParserUtils.GetBlockInt(actPrgInfoBlk.Classifier.Classifier, actPrgInfoBlk.Classifier.ByteArray);
            actPrgInfoBlk.Classifier.Fb4HData = _answerParserUtils.GetBlockBool(actPrgInfoBlk.Classifier.Fb4HData, actPrgInfoBlk.Classifier.ByteArray);
        }

        /// <summary>
        /// Only the raw number is decoded here; GetAudioStreamingSource turns it into an
        /// EnumAudioStreamingSource later.
        /// </summary>
        protected void ParseActiveAudioStreamingSourceData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.AudioStreamingSources.AudioStreamingSource = _answerParserUtils.GetBlockInt(actPrgInfoBlk.AudioStreamingSources.AudioStreamingSource, actPrgInfoBlk.AudioStreamingSources.ByteArray);
        }

        /// <summary>
        /// Decodes the seven sound flags, all as bools read from the SystemSounds block's
        /// ByteArray.
        /// </summary>
        protected void ParseSystemSoundsData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.SystemSounds.HpChange = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.HpChange, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.PowerOnOff = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.PowerOnOff, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.VcScChange = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.VcScChange, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.VcScDefault = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.VcScDefault, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.IZoomUpDownLimit = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.IZoomUpDownLimit, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.VcScUpDownLimit = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.VcScUpDownLimit, actPrgInfoBlk.SystemSounds.ByteArray);
            actPrgInfoBlk.SystemSounds.LowBattery = _answerParserUtils.GetBlockBool(actPrgInfoBlk.SystemSounds.LowBattery, actPrgInfoBlk.SystemSounds.ByteArray);
        }

        /// <summary>
        /// Gain and SoundBalance here come from the FineTuning block and are separate from the
        /// SoundBalance decoded from the UserControl block.
        /// </summary>
        protected void ParseFineTuningData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.Finetuning.Gain = _answerParserUtils.GetBlockInt(actPrgInfoBlk.Finetuning.Gain, actPrgInfoBlk.Finetuning.ByteArray);
            actPrgInfoBlk.Finetuning.SoundBalance = _answerParserUtils.GetBlockInt(actPrgInfoBlk.Finetuning.SoundBalance, actPrgInfoBlk.Finetuning.ByteArray);
        }

        protected void ParseAudioLevelsData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.AudioLevel.CrossLevel = _answerParserUtils.GetBlockInt(actPrgInfoBlk.AudioLevel.CrossLevel, actPrgInfoBlk.AudioLevel.ByteArray);
            actPrgInfoBlk.AudioLevel.MicrophoneAttenuation = _answerParserUtils.GetBlockInt(actPrgInfoBlk.AudioLevel.MicrophoneAttenuation, actPrgInfoBlk.AudioLevel.ByteArray);
        }

        protected void ParseOperationTimeData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.OperationTime.OperationTime = _answerParserUtils.GetBlockInt(actPrgInfoBlk.OperationTime.OperationTime, actPrgInfoBlk.OperationTime.ByteArray);
        }

        /// <summary>
        /// Each of the four gain bands is decoded from the TeleAudiology block through its own
        /// field descriptor.
        /// </summary>
        protected void ParseTeleAudiologyData(ref ActiveProgramInfoBlock actPrgInfoBlk)
        {
            actPrgInfoBlk.TeleAudiology.GainBand1 = _answerParserUtils.GetBlockInt(actPrgInfoBlk.TeleAudiology.GainBand1, actPrgInfoBlk.TeleAudiology.ByteArray);
            actPrgInfoBlk.TeleAudiology.GainBand2 = _answerParserUtils.GetBlockInt(actPrgInfoBlk.TeleAudiology.GainBand2, actPrgInfoBlk.TeleAudiology.ByteArray);
            actPrgInfoBlk.TeleAudiology.GainBand3 = _answerParserUtils.GetBlockInt(actPrgInfoBlk.TeleAudiology.GainBand3, actPrgInfoBlk.TeleAudiology.ByteArray);
            actPrgInfoBlk.TeleAudiology.GainBand4 = _answerParserUtils.GetBlockInt(actPrgInfoBlk.TeleAudiology.GainBand4, actPrgInfoBlk.TeleAudiology.ByteArray);
        }
    }
}
