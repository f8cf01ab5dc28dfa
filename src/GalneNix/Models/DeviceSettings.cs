/*
 * Aggregates volume, balance, spatial configuration, tinnitus, persistence and creator flags, and
 * four equalizer bands. IsUnset compares the whole struct with a freshly built
 * DeviceSettingsBuilder result, SetToDefaultValues resets three sliders in place, and ToString
 * prints each value on its own line for logs.
 */
using System;

namespace GalneNix.Models
{
	public struct DeviceSettings
	{
		public DeviceVolume Volume { get; private set; }

		public DeviceBalance Balance { get; set; }

		public DeviceSpatialConfigurator SpatialConfigurator { get; private set; }

		public DeviceTinnitus Tinnitus { get; private set; }

		public bool IsPersistent { get; private set; }

		public bool IsCreatedByHcp { get; set; }

		public DeviceBandEqualizer Equalizer1 { get; set; }

		public DeviceBandEqualizer Equalizer2 { get; set; }

		public DeviceBandEqualizer Equalizer3 { get; set; }

		public DeviceBandEqualizer Equalizer4 { get; set; }

		public bool IsUnset
		{
			get
			{
				// ValueType.Equals checks each field: Volume uses DeviceVolume's own Equals, and
				// the other nested structs compare field by field.
				var defaultDeviceSetting = new Builder.DeviceSettingsBuilder().Build();
				return object.Equals(this, defaultDeviceSetting);
			}
		}

		public DeviceSettings(DeviceVolume volume, DeviceBalance balance, DeviceSpatialConfigurator spatialConfigurator, DeviceTinnitus deviceTinnitus, bool isPersistent, bool createdByHcp, DeviceBandEqualizer equalizer1, DeviceBandEqualizer equalizer2, DeviceBandEqualizer equalizer3, DeviceBandEqualizer equalizer4) : this()
		{
			Volume = volume;
			Balance = balance;
			Tinnitus = deviceTinnitus;
			SpatialConfigurator = spatialConfigurator;
			IsPersistent = isPersistent;
			IsCreatedByHcp = createdByHcp;
			Equalizer1 = equalizer1;
			Equalizer2 = equalizer2;
			Equalizer3 = equalizer3;
			Equalizer4 = equalizer4;
		}

		/// <summary>
		/// Reverses the 0–15 scale: 0 gives 15, 3 gives 12 and 15 gives 0; inputs outside that
		/// range are not clamped.
		/// </summary>
		public static int GetSliderCompatibleValueForLittleEndianValue(int value)
		{
			return 15 - value;
		}

		/// <summary>
		/// Only volume, balance and tinnitus are reset; spatial configuration, equalizers and the
		/// two flags keep their values.
		/// </summary>
		public void SetToDefaultValues()
		{
			Volume = new Builder.DeviceVolumeBuilder().WithValue(DeviceVolume.VolumeMiddleValue).Build();
			Balance = new Builder.DeviceBalanceBuilder().WithValue(DeviceBalance.BalanceDefaultValue).Build();
			Tinnitus = new Builder.DeviceTinnitusBuilder().WithValue(DeviceTinnitus.TinnitusSliderMiddleValue).Build();
		}

		public override string ToString()
		{
			// A null direction value concatenates as empty text, so formatting an unset direction
			// does not throw.
			return "Volume: " + Volume.Value + Environment.NewLine +
			"Balance: " + Balance.Value + Environment.NewLine +
			"IntelliZoom: " + SpatialConfigurator.Zoom.Value + Environment.NewLine +
			"IntelliDirection: " + SpatialConfigurator.Direction.Value + Environment.NewLine +
			"Tinnitus: " + Tinnitus.Value + Environment.NewLine +
			"IsPersistent: " + IsPersistent + Environment.NewLine +
			"Equalizer 1: " + Equalizer1.Value + Environment.NewLine +
			"Equalizer 2 " + Equalizer2.Value + Environment.NewLine +
			"Equalizer 3: " + Equalizer3.Value + Environment.NewLine +
			"Equalizer 4: " + Equalizer4.Value;
		}
	}
}
