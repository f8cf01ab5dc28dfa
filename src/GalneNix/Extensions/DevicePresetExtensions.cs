/*
 * Sends a preset to the hearing device. One settings command carries the program number, volume,
 * balance, directional mode and zoom, and a tinnitus volume command follows when tinnitus applies.
 * Outside acoustic mode, a classic program with the same number in the program manager decides
 * whether tinnitus applies.
 */
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Commands;
using GalneNix.Models;
using MyHearing.Core;
using Autofac;
using Telravio.Core.Logging;

namespace GalneNix.Extensions
{
    public static class DevicePresetExtensions
    {
        public static void SendHiSetting(this DevicePreset preset, IDeviceAccess deviceAccess)
        {
            var program = preset.BaseProgram;
            var settings = preset.Settings;
            var spatialConfigurator = settings.SpatialConfigurator;
            var baseProgram = preset.BaseProgram;

            // A base program equal to the type's default is treated as missing: the error is
            // logged and program 0 is sent in its place.
            var isDefaultBaseProgram = Equals(baseProgram, default(DeviceProgram));

            if (isDefaultBaseProgram)
                LogMissingBaseProgramOfPreset(0);

            var programNumber = isDefaultBaseProgram ? 0 : baseProgram.Number;

            // A null direction selects the default microphone emulator mode. Any other direction
            // is looked up in SlnfMapping.Commands.
            var slnfValue = spatialConfigurator.Direction == null
                ? EnumSlnfState.SlnDefaultmicEmulator
                : SlnfMapping.Commands[spatialConfigurator.Direction];

            deviceAccess.SendDeviceSettings(programNumber, (int) settings.Volume.Value, (int) settings.Balance.Value, (int) slnfValue, spatialConfigurator.Zoom);


            var tinnitiusEnabled = program.TinnitusEnabled;

            if (!deviceAccess.IsAcousticMode)
            {
            var manager = AppContainer.Container.Resolve<IProgramManager>();
            var programs = manager.GetPrograms();

                // Count greater than Number keeps the lookup to valid indexes, so with 3 programs
                // number 2 is looked up and number 3 is not. For a classic source program, its
                // masker flag replaces the preset program's own tinnitus flag.
                if (programs.Count > program.Number) {
                    var sourceProgram = manager.GetProgram(program.Number);

                    if (sourceProgram != null && sourceProgram.ProgramType == ProgramType.Classic)
                    {
                        tinnitiusEnabled = sourceProgram.TinitusMaskerVcAvailable;
                    }
                }
            }

            if (tinnitiusEnabled)
            {
                deviceAccess.SendTinnitusVolumeCommand((int) settings.Tinnitus.Value);
            }

            Log.Message("Sent preset to accustic output: " + preset.ToLog());
        }

        private static void LogMissingBaseProgramOfPreset(int baseProgramNumberFallback)
        {
            Log.Error($"Received program without base program, applying fallback to {baseProgramNumberFallback}");
        }
    }
}
