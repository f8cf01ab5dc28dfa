/*
 * Snapshot record of a hearing device's active-program state for data logging, serialised to JSON
 * with camelCase keys. FromHiData copies values from the ActiveProgramInfo parts (user control,
 * power management, classifier, tele-audiology, operation time and audio level), stamps a new GUID
 * and a time string, and works out the ear side by comparing the master device id with the
 * configured left and right RF addresses. Both the AppContainer and AutofacContainer.IoCContainer
 * registrations must exist before it is called.
 */
using Telravio.Core.Patterns;
using Telravio.Core.Utils;
using Autofac;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Newtonsoft.Json;
using System;

namespace GalneNix.Models.DataLogging
{
    public class ActiveProgramData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("recordingTime")]
        public string RecordCreationTime { get; set; }

        /// <summary>
        /// Filled by FromHiData with the upper-cased EnumEarSide name, so Left becomes "LEFT",
        /// Right "RIGHT" and None "NONE".
        /// </summary>
        [JsonProperty("hearingDeviceSide")]
        public string HearingDeviceSide { get; set; }

        [JsonProperty("currentVcPosition")]
        public int CurrentVcPosition { get; set; }

        [JsonProperty("currentProgram")]
        public int CurrentProgram { get; set; }

        [JsonProperty("standBy")]
        public bool StandBy { get; set; }

        [JsonProperty("soundBalance")]
        public int SoundBalance { get; set; }

        [JsonProperty("audioShoeDetected")]
        public bool AudioShoeDetected { get; set; }

        [JsonProperty("tCoilDetected")]
        public bool TCoilDetected { get; set; }

        [JsonProperty("mixMode")]
        public int MixMode { get; set; }

        [JsonProperty("tinnitusVc")]
        public int TinnitusVc { get; set; }

        [JsonProperty("intelliZoom")]
        public int IntelliZoom { get; set; }

        [JsonProperty("receiverMuted")]
        public bool ReceiverMuted { get; set; }

        [JsonProperty("micMuted")]
        public bool MicMuted { get; set; }

        [JsonProperty("batteryStatus")]
        public int BatteryStatus { get; set; }

        [JsonProperty("lowBatteryInterval")]
        public int LowBatteryInterval { get; set; }

        [JsonProperty("classifierValue")]
        public int ClassifierValue { get; set; }

        [JsonProperty("fb4HNewData")]
        public bool Fb4HNewData { get; set; }

        [JsonProperty("audioStreamingSourceValue")]
        public int AudioStreamingSourceValue { get; set; }

        [JsonProperty("gainBand1")]
        public int GainBand1 { get; set; }

        [JsonProperty("gainBand2")]
        public int GainBand2 { get; set; }

        [JsonProperty("gainBand3")]
        public int GainBand3 { get; set; }

        [JsonProperty("gainBand4")]
        public int GainBand4 { get; set; }

        [JsonProperty("hpChange")]
        public bool HpChange { get; set; }

        [JsonProperty("powerOnOff")]
        public bool PowerOnOff { get; set; }

        [JsonProperty("vcScChange")]
        public bool VcScChange { get; set; }

        [JsonProperty("vcScUpDownLimit")]
        public bool VcScUpDownLimit { get; set; }

        [JsonProperty("vcScDefault")]
        public bool VcScDefault { get; set; }

        [JsonProperty("izoomUpDownLimit")]
        public bool IzoomUpDownLimit { get; set; }

        [JsonProperty("lowBattery")]
        public bool LowBattery { get; set; }

        [JsonProperty("gain")]
        public int Gain { get; set; }

        [JsonProperty("crossLevel")]
        public int CROSlevel { get; set; }

        [JsonProperty("microphoneAttenuation")]
        public int MicrophoneAttenuation { get; set; }

        [JsonProperty("operationTimeValue")]
        public int OperationTimeValue { get; set; }

        /// <summary>
        /// Dereferences activeProgramInfo and each of its parts without checks, so a null anywhere
        /// throws; a new Id is generated on every call, so two calls on the same input give
        /// distinct records.
        /// </summary>
        public static ActiveProgramData FromHiData(ActiveProgramInfo activeProgramInfo)
        {
            // helpers
            var userControl = activeProgramInfo.UserControl;
            var powerManagement = activeProgramInfo.PowerManagement;
            var classifier = activeProgramInfo.Classifier;
            var teleAudiology = activeProgramInfo.TeleAudiology;
            var operationTime = activeProgramInfo.OperationTime;
            // The creation time is the local time of this call, not a value taken from the device
            // data.
            var creationTime = Time.GetISO8601Time();
            // Requires PairedHis to be registered and to return a master device; its Id is turned
            // into a string and matched against the configured addresses.
            EnumEarSide earSide = GetEarSide(AppContainer.Container.Resolve<PairedHis>().GetMasterHi().Id.ToString());

            // HpChange, PowerOnOff, the VcSc flags, IzoomUpDownLimit, LowBattery, Gain and
            // CROSlevel are not assigned here, so they keep their default false or 0.
            return new ActiveProgramData
            {

                Id = Guid.NewGuid().ToString(),
                RecordCreationTime = creationTime,
                // User control ( HA -> Remote )
                CurrentVcPosition = userControl.CurrentVcPosition,
                CurrentProgram = userControl.CurrentProgram, //program number
                StandBy = userControl.StandBy,
                SoundBalance = userControl.SoundBalance,
                AudioShoeDetected = userControl.AudioShoeDetected,
                TCoilDetected = userControl.TCoilDetected,
                MixMode = userControl.MixMode,
                TinnitusVc = userControl.TinnitusVc,
                IntelliZoom = userControl.IntelliZoom,
                ReceiverMuted = userControl.ReceiverMuted,
                MicMuted = userControl.MicMuted,

                // Power management ( HA -> Remote )
                BatteryStatus = powerManagement.BatteryStatus,
                LowBatteryInterval = powerManagement.LowBatteryInterval,

                // Classifer ( HA -> Remote )
                ClassifierValue = classifier.ClassifierValue,
                Fb4HNewData = classifier.Fb4HNewData,

                GainBand1 = teleAudiology.GainBand1,
                GainBand2 = teleAudiology.GainBand2,
                GainBand3 = teleAudiology.GainBand3,
                GainBand4 = teleAudiology.GainBand4,

                OperationTimeValue = operationTime.OperationTimeValue,
                HearingDeviceSide = earSide.ToString().ToUpperInvariant(),
                MicrophoneAttenuation = activeProgramInfo.AudioLevel.MicrophoneAttenuation
            };
        }

        /// <summary>
        /// Checks the left RF address first, then the right; string.Equals is an exact ordinal
        /// match, so any difference in case or format gives None, and if both addresses equal hiId,
        /// Left wins.
        /// </summary>
        private static EnumEarSide GetEarSide(string hiId)
        {
            EnumEarSide earSide;

            IFoundationConfigurationManager foundationConfigurationFactory;

            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                foundationConfigurationFactory = scope.Resolve<IFoundationConfigurationManager>();
            }

            // For example, hiId "ABC" with RfAddressLeft "ABC" gives Left; with only
            // RfAddressRight equal to "ABC" it gives Right; with neither it gives None. A null
            // address simply fails to match.
            if (hiId.Equals(foundationConfigurationFactory.RfAddressLeft))
            {
                earSide = EnumEarSide.Left;
            }
            else if (hiId.Equals(foundationConfigurationFactory.RfAddressRight))
            {
                earSide = EnumEarSide.Right;
            }
            else
            {
                earSide = EnumEarSide.None;
            }

            return earSide;
        }
    }
}
