/*
 * Sends commands to the hearing instrument through its tone generator. Pairing comes first: a
 * channel and a brand are passed in and a byte comes back, and PairDeviceWithPairingAddress takes
 * a byte address. After that, single commands set the volume, program, tinnitus, balance, zoom,
 * SNLF, mute and equalizer. The combined SendHearingDeviceSetting overloads send program, volume
 * and balance together with a fourth setting.
 */
using System.Security;
using ARC.Core;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Services
{
	/// <summary>
	/// Interface that gives access to the HI tone generator
	/// </summary>
	public interface IToneGeneratorService
	{

		byte PairHiWithPairingChannel(int channel,EnumDeviceBrand brand);

		void PairDeviceWithPairingAddress(byte pairingAddress);

		void SendVolumeLevel(int volumeLevel);

		void SendProgram(int programNumber);

		void SendTinnitus(int tinnitusLevel);

		void SendSoundBalance(int balanceLevel);

		void SendIZoom(int zoomLevel);

		void SendSNLF(string enumValueText);

		/// <summary>
		/// The overloads differ only in the fourth part: an integer spatial value, SNLF enum text,
		/// or an optional zoom plus direction text.
		/// </summary>
		void SendHearingDeviceSetting(int program, int volume, int balance, int spatial);

		void SendHearingDeviceSetting(int program, int volume, int balance, string SNLFEnumValueText);

		void SendHearingDeviceSetting(int program, int volume, int balance, int? zoom, string direction);

		void SendMuteCommand();

		void SendUnMuteCommand();

		void SendEqualizerCommand(EnumBand band, int position);

		/// <summary>
		/// Sends all four bands in a single call, using the same DeviceBandEqualizer values that
		/// DeviceSettings carries.
		/// </summary>
		void SendFourBandEqualizer(DeviceBandEqualizer equalizer1, DeviceBandEqualizer equalizer2,
			DeviceBandEqualizer equalizer3, DeviceBandEqualizer equalizer4);

	}
}
