/*
 * Persists the app's settings in the foundation store. Each property reads and writes through Get
 * and Set, which take the property's own name from CallerMemberName and store the value as JSON
 * under "Configuration." plus that name. Nothing is cached, so every get is a database read and
 * every set is written at once.
 */
using System.Runtime.CompilerServices;
using Foundation.Core.BusinessLayer.Configuration;

namespace Foundation.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// Keeps each value in the foundation store under its property name, so it survives a restart.
    /// </summary>
    public class FoundationConfigurationManager : IFoundationConfigurationManager
    {
        private readonly FoundationDataBase _dataBase;

        public FoundationConfigurationManager(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        /// <summary>
        /// For key "AppMode" the entry is "Configuration.AppMode". An unset key gives defaultValue,
        /// so a never-set bool is false, a byte 0, a string null and an enum its zero member.
        /// Renaming a property changes its key and loses the value stored under the old name.
        /// </summary>
        private T Get<T>(T defaultValue = default(T), [CallerMemberName] string key = null)
        {
            return _dataBase.Get("Configuration." + key, defaultValue);
        }

        private void Set<T>(T value, [CallerMemberName] string key = null)
        {
            _dataBase.Set("Configuration." + key, value);
        }

        /// <summary>
        /// An unset mode reads as AcMode (value 0). Aliases share one value, so storing Online
        /// reads back as RfMode.
        /// </summary>
        public EnumAppMode AppMode { get { return Get<EnumAppMode>(); } set { Set(value); } }
        public EnumBrand AppBrand { get { return Get<EnumBrand>(); } set { Set(value); } }
        public EnumLanguage Language { get { return Get<EnumLanguage>(); } set { Set(value); } }
        /// <summary>
        /// Example: setting BINAURAL stores the value of Both (3), and it reads back as Both.
        /// </summary>
        public EnumEarSide PairedHiSide { get { return Get<EnumEarSide>(); } set { Set(value); } }
        public byte AcousticAddressLeft { get { return Get<byte>(); } set { Set(value); } }
        public byte AcousticAddressRight { get { return Get<byte>(); } set { Set(value); } }
        public string RfAddressLeft { get { return Get<string>(); } set { Set(value); } }
        public string RfAddressRight { get { return Get<string>(); } set { Set(value); } }
        public int CurrentProgram { get { return Get<int>(); } set { Set(value); } }
        public bool IsAadEnabled { get { return Get<bool>(); } set { Set(value); } }
        public bool IsAcousticPairingDone { get { return Get<bool>(); } set { Set(value); } }
        public bool IsRfPairingDone { get { return Get<bool>(); } set { Set(value); } }
        public bool IsBinuaralPairing { get { return Get<bool>(); } set { Set(value); } }
        public bool IsFitBitZoneEnabled { get { return Get<bool>(); } set { Set(value); } }
        public bool IsHiInRfState { get { return Get<bool>(); } set { Set(value); } }
        // The aids' radio is on until flight mode switches it off (FlightModeManager).
        public bool ActualHiRfState { get { return Get(true); } set { Set(value); } }
        public bool IsReceiverMuted { get { return Get<bool>(); } set { Set(value); } }
        public byte LowBatteryInterval { get { return Get<byte>(); } set { Set(value); } }
    }
}
