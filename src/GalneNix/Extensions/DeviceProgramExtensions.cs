/*
 * Sends a device program to the hearing device in one of two ways. SendHiSetting sends the program
 * number, volume, balance, directional mode and zoom, then a tinnitus volume when tinnitus
 * applies, deciding the tinnitus flag the same way as the preset variant. SendHiFourBandSetting
 * always selects the program and sends the four equalizer bands only when an update is pending.
 */
using System.Collections.Generic;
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
    public static class DeviceProgramExtensions
    {
        public static void SendHiSetting(this DeviceProgram program, IDeviceAccess deviceAccess)
        {
            var settings = program.Settings;
            var spatialConfigurator = settings.SpatialConfigurator;

            var settingsPersisted = settings.IsPersistent;

            // Settings that are not persistent are replaced by the middle volume, the default
            // balance and the middle tinnitus value, so unsaved slider positions are not sent.
            var deviceReceiverVolumeCommandValue = settingsPersisted ? settings.Volume.Value : DeviceVolume.VolumeMiddleValue;
            var deviceBalanceCommandValue = settingsPersisted ? settings.Balance.Value : DeviceBalance.BalanceDefaultValue;
            var tinnitusCommandValue = settingsPersisted ? settings.Tinnitus.Value : DeviceTinnitus.TinnitusSliderMiddleValue;

            var slnfValue = spatialConfigurator.Direction == null
                ? EnumSlnfState.SlnDefaultmicEmulator
                : SlnfMapping.Commands[spatialConfigurator.Direction];

            deviceAccess.SendDeviceSettings(program.Number, (int) deviceReceiverVolumeCommandValue, (int) deviceBalanceCommandValue,
                (int) slnfValue, spatialConfigurator.Zoom);


            var tinnitiusEnabled = program.TinnitusEnabled;

            if (!deviceAccess.IsAcousticMode)
            {
                var manager = AppContainer.Container.Resolve<IProgramManager>();
                var programs = manager.GetPrograms();

                // Outside acoustic mode, a classic program with the same number overrides
                // TinnitusEnabled with its masker flag. The Count check keeps GetProgram to
                // numbers below the program count, e.g. 3 programs allow numbers 0 to 2.
                if (programs.Count > program.Number)
                {
                    var sourceProgram = manager.GetProgram(program.Number);

                    if (sourceProgram != null && sourceProgram.ProgramType == ProgramType.Classic)
                    {
                        tinnitiusEnabled = sourceProgram.TinitusMaskerVcAvailable;
                    }
                }
            }

            if (tinnitiusEnabled)
            {
                // tinnitusCommandValue already holds the middle value when the settings are not
                // persistent.
                deviceAccess.SendTinnitusVolumeCommand((int) tinnitusCommandValue);
            }

            Log.Message("Sent program to accustic output (classic): " + program.ToLog());
        }

        /// <summary>
        /// The program switch is always sent, and equalizer values are sent only after it.
        /// </summary>
        public static void SendHiFourBandSetting(this DeviceProgram program, IDeviceAccess deviceAccess)
        {
            var settings = program.Settings;

            Log.Message("Sending program to accustic output (4-band): " + program.ToLog());
            deviceAccess.SendProgramCommand(program.Number);

            // Without a pending update nothing more is sent, and the closing "Sent" log line is
            // skipped too.
            if (!program.HasNotAppliedProgramUpdate) return;
            // All four bands are keyed by their equalizer enum so they go to the device in one
            // command.
            IDictionary<EnumFourBandEqualizer, int> eqValues = new Dictionary<EnumFourBandEqualizer, int>
            {
                {EnumFourBandEqualizer.EqualizerBand1, settings.Equalizer1.Value },
                {EnumFourBandEqualizer.EqualizerBand2, settings.Equalizer2.Value },
                {EnumFourBandEqualizer.EqualizerBand3, settings.Equalizer3.Value },
                {EnumFourBandEqualizer.EqualizerBand4, settings.Equalizer4.Value },
            };

            deviceAccess.SendFourBandEqualizerCommand(eqValues);

            Log.Message("Sent program to accustic output (4-band): " + program.ToLog());
        }
    }
}
