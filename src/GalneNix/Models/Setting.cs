using System;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns;

namespace GalneNix.Models
{
    /// <summary>
    /// One entry of the numbered settings list: a program of the hearing aid (persistent) or a
    /// preset based on one of its programs. Name is the plain name; NameWithSuffixes adds the
    /// unaccepted mark "*" while a change sent by the audiologist is not yet accepted.
    /// Two settings are equal when they stand for the same program or preset (same kind and link).
    /// </summary>
    public class Setting : PropertyChangedHandlerBase, ISetting
    {
        /// <summary>
        /// Key under which the link of the selected setting is kept in the local value store.
        /// </summary>
        public static readonly string LocalValueStoreKey = "DeviceSettingSelected";

        public const string MarkAsUnacceptedSuffix = "*";

        private readonly DeviceSettings _defaultData;
        private readonly int _numberAtCreation;
        private DeviceSettings _data;
        private bool _accepted;
        private bool _tinnitusEnabled;
        private bool _isPersistent;
        private int _programNumber;
        private bool _isReset;
        private bool _automaticallyPlayOnSelection = true;

        public Setting(DeviceProgram deviceProgram)
        {
            _isPersistent = true;
            _data = deviceProgram.Settings;
            _defaultData = deviceProgram.EmployeeSettings;
            _accepted = deviceProgram.Accepted;
            _tinnitusEnabled = deviceProgram.TinnitusEnabled;
            _programNumber = deviceProgram.Number;
            _numberAtCreation = deviceProgram.Number;
            UpdateDate = deviceProgram.UpdateDate;
            Name = GetNameWithoutMarkAsUnacceptedSuffix(deviceProgram.Name);
            Link = ToApiLink(deviceProgram.Link);
            Id = GetIdOfLink(deviceProgram.Link);
            BaseProgramLink = Maybe<ApiLink>.CreateNonValid();
            SettingInteractionLink = ToApiLinkMaybe(deviceProgram.SettingInteractionUri);
        }

        public Setting(DevicePreset devicePreset)
        {
            _isPersistent = false;
            _data = devicePreset.Settings;
            _defaultData = DevicePreset.DefaultSettings;
            _accepted = devicePreset.Accepted;
            _tinnitusEnabled = devicePreset.BaseProgram.TinnitusEnabled;
            _programNumber = devicePreset.BaseProgram.Number;
            _numberAtCreation = devicePreset.BaseProgram.Number;
            UpdateDate = devicePreset.UpdateDateTime;
            Name = GetNameWithoutMarkAsUnacceptedSuffix(devicePreset.Name);
            Link = ToApiLink(devicePreset.Link);
            Id = devicePreset.Id.Value;
            BaseProgramLink = ToApiLinkMaybe(devicePreset.BaseProgram.Link);
            SettingInteractionLink = ToApiLinkMaybe(devicePreset.SettingInteractionUri);
        }

        public DeviceSettings Data
        {
            get { return _data; }
            set { SetValue(ref _data, value); }
        }

        public DateTime UpdateDate { get; private set; }

        public bool Accepted
        {
            get { return _accepted; }
            set
            {
                if (SetValue(ref _accepted, value))
                {
                    NotifyPropertyChange(nameof(NameWithSuffixes));
                }
            }
        }

        public string Name { get; private set; }

        /// <summary>
        /// A preset shows the mark while it is not accepted; a program only while an unaccepted
        /// setting interaction exists for it (as DeviceProgram.Name does).
        /// </summary>
        public string NameWithSuffixes
        {
            get
            {
                var isMarked = !Accepted && (!IsPersistent || SettingInteractionLink.IsValid);
                return isMarked ? Name + MarkAsUnacceptedSuffix : Name;
            }
        }

        public ApiLink Link { get; private set; }

        public bool TinnitusEnabled
        {
            get { return _tinnitusEnabled; }
            set { SetValue(ref _tinnitusEnabled, value); }
        }

        public bool IsPersistent
        {
            get { return _isPersistent; }
            set
            {
                if (SetValue(ref _isPersistent, value))
                {
                    NotifyPropertyChange(nameof(NameWithSuffixes));
                }
            }
        }

        public int? Id { get; private set; }

        public Maybe<ApiLink> BaseProgramLink { get; private set; }

        public int ProgramNumber
        {
            get { return _programNumber; }
            set { SetValue(ref _programNumber, value); }
        }

        public bool IsReset
        {
            get { return _isReset; }
            set { SetValue(ref _isReset, value); }
        }

        public Maybe<ApiLink> SettingInteractionLink { get; private set; }

        /// <summary>
        /// True unless a caller turns it off; selecting the setting then sends it to the hearing
        /// aids.
        /// </summary>
        public bool AutomaticallyPlayOnSelection
        {
            get { return _automaticallyPlayOnSelection; }
            set { SetValue(ref _automaticallyPlayOnSelection, value); }
        }

        /// <summary>
        /// A program goes back to the settings of the audiologist, a preset to the preset defaults.
        /// </summary>
        public void ResetDataToDefaults()
        {
            Data = _defaultData;
        }

        /// <summary>
        /// Example: "Music*" gives "Music"; only the last mark is removed. Null gives an empty
        /// string.
        /// </summary>
        public static string GetNameWithoutMarkAsUnacceptedSuffix(string name)
        {
            if (name == null)
            {
                return string.Empty;
            }

            if (!name.EndsWith(MarkAsUnacceptedSuffix, StringComparison.Ordinal))
            {
                return name;
            }

            return name.Remove(name.LastIndexOf(MarkAsUnacceptedSuffix, StringComparison.Ordinal));
        }

        public override bool Equals(object obj)
        {
            var other = obj as Setting;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (IsPersistent != other.IsPersistent || !string.Equals(Link.Link, other.Link.Link))
            {
                return false;
            }
            // Without a link (programs read from the configuration file) the program number and
            // the name tell the settings apart.
            return Link.Link != null || (_numberAtCreation == other._numberAtCreation && string.Equals(Name, other.Name));
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = IsPersistent ? 17 : 31;
                hash = hash * 23 + (Link.Link == null ? _numberAtCreation : Link.Link.GetHashCode());
                return hash;
            }
        }

        public override string ToString()
        {
            return NameWithSuffixes;
        }

        private static ApiLink ToApiLink(string link)
        {
            return string.IsNullOrEmpty(link) ? default(ApiLink) : new ApiLink(link);
        }

        private static Maybe<ApiLink> ToApiLinkMaybe(string link)
        {
            return string.IsNullOrEmpty(link)
                ? Maybe<ApiLink>.CreateNonValid()
                : new Maybe<ApiLink>(new ApiLink(link), true);
        }

        private static int? GetIdOfLink(string link)
        {
            int id;
            if (string.IsNullOrEmpty(link) || !int.TryParse(ApiLink.GetIdFromLink(link), out id))
            {
                return null;
            }
            return id;
        }
    }
}
