/*
 * Builds a Setting from either a device program or a device preset.
 */
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SettingBuilder
    {
        DevicePreset _devicePreset;
        Maybe<DeviceProgram> _deviceProgramMaybe;

        public Setting Build()
        {
            // A program, once given, wins over a preset regardless of call order. With neither
            // set, the Setting is built from the preset field's default value.
            if (_deviceProgramMaybe.IsValid)
            {
                return new Setting(_deviceProgramMaybe.Object);
            }

            return new Setting(_devicePreset);
        }

        public SettingBuilder WithDataFromPreset(DevicePreset devicePreset)
        {
            _devicePreset = devicePreset;
            return this;
        }

        public SettingBuilder WithDataFromProgram(DeviceProgram deviceProgram)
        {
            // The program is wrapped in a valid Maybe so that Build can tell a set program apart
            // from the unset default.
            var maybe = new MaybeBuilder<DeviceProgram>()
                .WithIsValid(true)
                .WithWrappedObject(deviceProgram)
                .Build();

            _deviceProgramMaybe = maybe;
            return this;
        }
    }
}
