/*
 * Builds a backend preset in two shapes from the same fields. Build gives the full Preset, while
 * BuildSend gives a PresetSend that carries only the values it has properties for and reduces the
 * base program to its link. Volume, balance and zoom start at default constants; the other fields
 * stay null, zero, false or default until set.
 */
using GalneNix.Models;
using GalneNix.Models.Backend;

using Preset = GalneNix.Models.Backend.Preset;

namespace GalneNix.Builder
{
    public class PresetBuilder
    {
        private string _name;
        private Program _baseProgram;
        /// <summary>
        /// These three start at the shared default constants, so a preset built without setting
        /// them carries the middle volume, default balance and default zoom rather than zero.
        /// </summary>
        private int _volume = DeviceVolume.VolumeMiddleValue;
        private int _balance = DeviceBalance.BalanceDefaultValue;
        private int _zoom = Constants.SpatialConfiguratorZoomDefaultValue;
        /// <summary>
        /// Nullable, and stays null until WithId supplies a DevicePresetId value.
        /// </summary>
        private int? _id;
        private string _direction;
        private string _uri;
        private string _link;
        private int _tinnitus;
        private bool _accepted;
        private string _settingInteractionLink;
        private System.DateTime _updateDate;

        public Preset Build()
        {
            return new Preset
            {
                Name = _name,
                BaseProgram = _baseProgram,
                Volume = _volume,
                Balance = _balance,
                Zoom = _zoom,
                Direction = _direction,
                Id = _id,
                Uri = _uri,
                Link = _link,
                Tinnitus = _tinnitus,
                Accepted = _accepted,
                SettingInteractionLink = _settingInteractionLink,
                UpdateDate = _updateDate
            };
        }

        /// <summary>
        /// Leaves out Uri, Link, Accepted, SettingInteractionLink and UpdateDate. It reads
        /// _baseProgram.Link, so WithBaseProgramUri must have been given a non-null Program first
        /// or a NullReferenceException is thrown.
        /// </summary>
        public PresetSend BuildSend()
        {
            return new PresetSend
            {
                Name = _name,
                BaseProgram = _baseProgram.Link,
                Volume = _volume,
                Balance = _balance,
                Zoom = _zoom,
                Direction = _direction,
                Id = _id,
                Tinnitus = _tinnitus
            };
        }

        public PresetBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public PresetBuilder WithBaseProgramUri(Program backendProgram)
        {
            _baseProgram = backendProgram;
            return this;
        }

        public PresetBuilder WithVolume(DeviceVolume volume)
        {
            // The wrapper's Value is converted with an int cast; if Value is floating-point, the
            // cast truncates toward zero, so 4.7 becomes 4.
            _volume = (int)volume.Value;
            return this;
        }

        public PresetBuilder WithBalance(DeviceBalance balance)
        {
            _balance = (int)balance.Value;
            return this;
        }

        public PresetBuilder WithSpatialZoom(int zoom)
        {
            _zoom = zoom;
            return this;
        }

        public PresetBuilder WithSpatialDirection(string direction)
        {
            _direction = direction;
            return this;
        }

        public PresetBuilder WithId(DevicePresetId id)
        {
            _id = id.Value;
            return this;
        }

        public PresetBuilder WithUri(string uri)
        {
            _uri = uri;
            return this;
        }

        public PresetBuilder WithLink(string link)
        {
            _link = link;
            return this;
        }

        public PresetBuilder WithTinnitus(int tinnitus)
        {
            _tinnitus = tinnitus;
            return this;
        }

        public PresetBuilder WithAccepted(bool accepted)
        {
            _accepted = accepted;
            return this;
        }

        public PresetBuilder WithSettingInteractionLink(string settingInteractionLink)
        {
            _settingInteractionLink = settingInteractionLink;
            return this;
        }

        public PresetBuilder WithUpdateDate(System.DateTime updateDate)
        {
            _updateDate = updateDate;
            return this;
        }
    }
}
