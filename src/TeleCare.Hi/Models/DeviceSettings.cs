/*
 * Holds one full set of hearing settings: volume, balance, spatial configuration, tinnitus, four
 * equalizer bands and two flags. Most properties are set only through the constructor, but Balance
 * and IsCreatedByHcp can be reassigned, and SetToDefaultValues resets three values in place.
 * IsUnset compares against what DeviceSettingsBuilder builds. ToString lists the values on
 * separate lines for logs.
 */
using System;
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
	public struct DeviceSettings
	{
	    public DeviceVolume Volume { get; private set; }
	    public DeviceBalance Balance { get; set; }
	    public DeviceSpatialConfigurator SpatialConfigurator { get; private set; }
	    public DeviceTinnitus Tinnitus { get; private set; }
	    public bool IsPersistent { get; private set; }
	    public bool IsCreatedByHcp { get; set; }
	    public DeviceBandEqualizer Equalizer1 { get; private set; }
	    public DeviceBandEqualizer Equalizer2 { get; private set; }
	    public DeviceBandEqualizer Equalizer3 { get; private set; }
	    public DeviceBandEqualizer Equalizer4 { get; private set; }

	    /// <summary>
	    /// Uses the default struct comparison over all ten properties against a freshly built
	    /// instance. Any difference makes it false, even in IsPersistent.
	    /// </summary>
	    public bool IsUnset { get { return Equals(this, new DeviceSettingsBuilder().Build()); } }
        
		public DeviceSettings(DeviceVolume volume, DeviceBalance balance, DeviceSpatialConfigurator spatialConfigurator, 
			DeviceTinnitus deviceTinnitus, bool isPersistent, bool createdByHcp,
			DeviceBandEqualizer equalizer1, DeviceBandEqualizer equalizer2, DeviceBandEqualizer equalizer3, DeviceBandEqualizer equalizer4) : this()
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

        public static int GetSliderCompatibleValueForLittleEndianValue(int value)
        {
            // Mirrors the value across the 0 to 15 range: 0 becomes 15, 3 becomes 12 and 15
            // becomes 0. Inputs outside that range give results outside it.
            return 15 - value;
        }

		/// <summary>
		/// Resets volume and tinnitus to their middle value 7 and balance to its default. Spatial
		/// configuration, equalizers and flags keep their values. As a struct method, it changes
		/// only the variable it is called on.
		/// </summary>
		public void SetToDefaultValues()
	    {
			Volume = new DeviceVolumeBuilder().WithValue(DeviceVolume.VolumeMiddleValue).Build();
			Balance =  new DeviceBalanceBuilder().WithValue(DeviceBalance.BalanceDefaultValue).Build();
			Tinnitus = new DeviceTinnitusBuilder().WithValue(DeviceTinnitus.TinnitusSliderMiddleValue).Build();
	    }

        public override string ToString()
        {
            // String concatenation turns a null direction value into an empty field instead of
            // failing.
            return
                "Volume: " + Volume.Value + Environment.NewLine +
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
