/*
 * Flat SQLite row holding one active-program data-logging record for one hearing device side. The
 * model constructor copies each ActiveProgramData field across, parsing the creation-time text
 * into a DateTimeOffset and upper-casing the side. ToModel reverses the copy and writes the time
 * back as round-trip text. A field added to the model is persisted only if it is added to the
 * property list and to both mappings.
 */
using System;
using SQLite.Net.Attributes;
using GalneNix.Models.DataLogging;

namespace GalneNix.Dao
{
	public class ActiveProgramDao
	{
		/// <summary>
		/// The record's own Id is the table key, so two records with the same Id cannot exist as
		/// separate rows.
		/// </summary>
		[PrimaryKey]
		public string Id { get; set; }
		public DateTimeOffset RecordCreatedOn { get; set; }
		public string HearingDeviceSide { get; set; }
		public int CurrentVcPosition { get; set; }
		public int CurrentProgram { get; set; }
		public bool StandBy { get; set; }
		public int SoundBalance { get; set; }
		public bool AudioShoeDetected { get; set; }
		public bool TCoilDetected { get; set; }
		public int MixMode { get; set; }
		public int TinnitusVc { get; set; }
		public int IntelliZoom { get; set; }
		public bool ReceiverMuted { get; set; }
		public bool MicMuted { get; set; }
		public int BatteryStatus { get; set; }
		public int LowBatteryInterval { get; set; }
		public int ClassifierValue { get; set; }
		public bool Fb4HNewData { get; set; }
		public int AudioStreamingSourceValue { get; set; }
		public int GainBand1 { get; set; }
		public int GainBand2 { get; set; }
		public int GainBand3 { get; set; }
		public int GainBand4 { get; set; }

		public bool HpChange { get; set; }
		public bool PowerOnOff { get; set; }
		public bool VcScChange { get; set; }
		public bool VcScUpDownLimit { get; set; }
		public bool VcScDefault { get; set; }
		public bool IzoomUpDownLimit { get; set; }
		public bool LowBattery { get; set; }
		public int Gain { get; set; }
		public int CROSlevel { get; set; }
		public int MicrophoneAttenuation { get; set; }
		public int OperationTimeValue { get; set; }

		/// <summary>
		/// sqlite-net needs this parameterless constructor to create rows when it reads the table.
		/// </summary>
		public ActiveProgramDao()
		{
		}

		public ActiveProgramDao(ActiveProgramData model)
		{
			Id = model.Id;
			// DateTime.Parse uses the current culture and throws FormatException on text it cannot
			// read. The parsed value is then converted implicitly to a DateTimeOffset, and a local
			// or unspecified time takes the device's local offset.
			RecordCreatedOn = DateTime.Parse(model.RecordCreationTime);
			// Sides are stored with one casing whatever casing the model used, so "left" is stored
			// as "LEFT".
			HearingDeviceSide = model.HearingDeviceSide.ToUpperInvariant();
			CurrentVcPosition = model.CurrentVcPosition;
			CurrentProgram = model.CurrentProgram;
			StandBy = model.StandBy;
			SoundBalance = model.SoundBalance;
			AudioShoeDetected = model.AudioShoeDetected;
			TCoilDetected = model.TCoilDetected;
			MixMode = model.MixMode;
			TinnitusVc = model.TinnitusVc;
			IntelliZoom = model.IntelliZoom;
			ReceiverMuted = model.ReceiverMuted;
			MicMuted = model.MicMuted;
			BatteryStatus = model.BatteryStatus;
			LowBatteryInterval = model.LowBatteryInterval;
			ClassifierValue = model.ClassifierValue;
			Fb4HNewData = model.Fb4HNewData;
			AudioStreamingSourceValue = model.AudioStreamingSourceValue;
			GainBand1 = model.GainBand1;
			GainBand2 = model.GainBand2;
			GainBand3 = model.GainBand3;
			GainBand4 = model.GainBand4;
			HpChange = model.HpChange;
			PowerOnOff = model.PowerOnOff;
			VcScChange = model.VcScChange;
			VcScUpDownLimit = model.VcScUpDownLimit;
			VcScDefault = model.VcScDefault;
			IzoomUpDownLimit = model.IzoomUpDownLimit;
			LowBattery = model.LowBattery;
			Gain = model.Gain;
			CROSlevel = model.CROSlevel;
			MicrophoneAttenuation = model.MicrophoneAttenuation;
			OperationTimeValue = model.OperationTimeValue;
		}

		public ActiveProgramData ToModel()
		{
			// The "O" format writes round-trip ISO 8601 text that includes the offset. The side is
			// upper-cased again on the way out.
			return new ActiveProgramData
			{
				Id = Id,
				RecordCreationTime = RecordCreatedOn.ToString("O"),
				CurrentVcPosition = CurrentVcPosition,
				CurrentProgram = CurrentProgram,
				StandBy = StandBy,
				SoundBalance = SoundBalance,
				AudioShoeDetected = AudioShoeDetected,
				TCoilDetected = TCoilDetected,
				MixMode = MixMode,
				TinnitusVc = TinnitusVc,
				IntelliZoom = IntelliZoom,
				ReceiverMuted = ReceiverMuted,
				MicMuted = MicMuted,
				BatteryStatus = BatteryStatus,
				LowBatteryInterval = LowBatteryInterval,
				ClassifierValue = ClassifierValue,
				Fb4HNewData = Fb4HNewData,
				AudioStreamingSourceValue = AudioStreamingSourceValue,
				GainBand1 = GainBand1,
				GainBand2 = GainBand2,
				GainBand3 = GainBand3,
				GainBand4 = GainBand4,
				HpChange = HpChange,
				PowerOnOff = PowerOnOff,
				VcScChange = VcScChange,
				VcScUpDownLimit = VcScUpDownLimit,
				VcScDefault = VcScDefault,
				IzoomUpDownLimit = IzoomUpDownLimit,
				LowBattery = LowBattery,
				Gain = Gain,
				CROSlevel = CROSlevel,
				MicrophoneAttenuation = MicrophoneAttenuation,
				OperationTimeValue = OperationTimeValue,
				HearingDeviceSide = HearingDeviceSide.ToUpperInvariant(),
			};
		}
	}
}
