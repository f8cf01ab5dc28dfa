/*
 * Builds app-side DeviceProgram models from backend programs and from configuration-file programs,
 * and turns a DeviceProgram back into a backend program. For a backend program, GetFromAsync
 * gathers settings in this order: a cached SettingsFromCache value, else the newest entry in the
 * program's SettingsList, else a preset fetched by PresetLink. It then decides acceptance from the
 * newest setting interaction and picks a URI, preset link and update date. The list-based steps
 * only run when the hearing device service reports PersistentConfiguration. IPresetDataService and
 * the configuration manager are resolved from AppContainer.Container at call time rather than
 * injected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Autofac;
using GalneNix.Models;
using GalneNix.Models.Backend;
using GalneNix.Builder;
using GalneNix.Services;
using Foundation.Core.BusinessLayer.DataStructures;

namespace GalneNix.Factories
{
	public class DeviceProgramForProgramFactory : IDeviceProgramFactory<Models.Backend.Program>
	{
        /// <summary>
        /// May be null; GetLocalizedProgramName then returns DeviceProgram.EmptyName.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Supplies the PersistentConfiguration flag that gates every use of a program's
        /// SettingsList. GetDeviceSettings and GetPresetSettingForProgramAsync return early when it
        /// is null.
        /// </summary>
        private readonly IHearingDeviceService _deviceSelectionService;
	    private readonly ISettingsInteractionDataService _settingsInteractionDataService;

		public DeviceProgramForProgramFactory(ILocalizationService localizationService, IHearingDeviceService deviceSelectionService, ISettingsInteractionDataService settingsInteractionDataService)
        {
            _deviceSelectionService = deviceSelectionService;
			_localizationService = localizationService;
            _settingsInteractionDataService = settingsInteractionDataService;
		}

		public async Task<DeviceProgram> GetFromAsync(Models.Backend.Program backendProgram)
        {
            // A null program yields an empty DeviceProgram straight from the builder.
            if (backendProgram == null)
            {
				return new DeviceProgramBuilder().Build();
            }

            var localizedProgramName = GetLocalizedProgramName(backendProgram);

            // The result may be invalid, and its Object is still passed to WithSettings below. The
            // same Maybe serves as the default settings unless cached settings replace both.
            var settings = await GetDeviceSettings(backendProgram);
            var defaultSettings = settings;

            var programSettingsFromCache = backendProgram.SettingsFromCache;
            // Cached settings, which GetFrom stores through WithDeviceSettingsFromCache, take
            // precedence over anything looked up. They are flagged with IsCreatedByHcp and wrapped
            // as a valid Maybe for both the current and the default settings.
            if (!Equals(programSettingsFromCache, default(DeviceSettings)))
            {
                programSettingsFromCache.IsCreatedByHcp = true;
                settings = new MaybeBuilder<DeviceSettings>()
                    .WithWrappedObject(programSettingsFromCache)
                    .WithIsValid(true)
                    .Build();
                defaultSettings = settings;
            }

            var presetSetting = await GetPresetSettingForProgramAsync(backendProgram);
            var presetSettingInteraction = presetSetting.Object;
            var presetSettingIsValid = presetSetting.IsValid;

            var settingInteractionLink = backendProgram.SettingInteractionLink;

            // Acceptance is decided in order. A valid interaction for the newest list entry
            // decides by its ReadOnText. Otherwise an interaction link on the program is parsed
            // and looked up. With neither, the program is not accepted.
            bool accepted;
            if (presetSettingIsValid)
            {
                accepted = IsSettingInteractionRead(presetSettingInteraction);
            }
            else if (!string.IsNullOrEmpty(settingInteractionLink))
            {
                // int.Parse throws if the id taken from the link is not an integer, so a malformed
                // link fails the whole call.
                var settingsInteractionId = int.Parse(ApiLink.GetIdFromLink(settingInteractionLink));
                var presetSetting2 = await _settingsInteractionDataService.GetSettingInteractionForSettingInteractionIdAsync(settingsInteractionId);

                // An invalid lookup result counts as accepted; only a found interaction without
                // ReadOnText gives false. For example, a link is present, the lookup is invalid,
                // and the result is true.
                accepted = !presetSetting2.IsValid || IsSettingInteractionRead(presetSetting2.Object);
            }
            else
            {
                accepted = false;
            }

            // A valid interaction supplies its Uri. Otherwise the program's own
            // SettingInteractionLink is used, and it may be null or empty.
            var settingInteractionUri = presetSettingIsValid ? presetSettingInteraction.Uri : backendProgram.SettingInteractionLink;

            var latestProgramUpdate = GetLatestProgramUpdate(backendProgram);
            // The newest list entry's Link overrides the program's stored PresetLink whenever
            // persistence is on and the list is non-empty.
            var presetLink = latestProgramUpdate.IsValid ? latestProgramUpdate.Object.Link : backendProgram.PresetLink;

            var updateDateTime = await GetProgramLatestUpdateDate(backendProgram, settingInteractionUri);

			return new DeviceProgramBuilder()
                .WithName(localizedProgramName)
                .WithNumber(backendProgram.ProgramNumber)
                .WithLink(backendProgram.Link)
                .WithTinnitusEnabled(backendProgram.TinnitusEnabled)
                .WithSettings(settings.Object)
                .WithDefaultSettings(defaultSettings)
                .WithAcceptedFlag(accepted)
                .WithSettingInteractionUri(settingInteractionUri)
                .WithPresetLink(presetLink)
                .WithUpdateDateTime(updateDateTime)
				.Build();
        }


        /// <summary>
        /// Resolves the date in three steps. First, the newest list entry's UpdateDate is used.
        /// Second, DateTime.MinValue is returned when there is no interaction URI. Third, the
        /// result is the UpdateDateTime of the preset whose Link equals that URI, or MinValue for
        /// missing data, an empty list or no match.
        /// </summary>
        private async Task<DateTime> GetProgramLatestUpdateDate(Models.Backend.Program backendProgram, string settingInteractionUri)
        {
            var latestProgramUpdate = GetLatestProgramUpdate(backendProgram);

            if (latestProgramUpdate.IsValid)
            {
                return latestProgramUpdate.Object.UpdateDate;
            }

            var defaultDate = DateTime.MinValue;

            if (string.IsNullOrEmpty(settingInteractionUri))
            {
                return defaultDate;
            }

            var dataService = AppContainer.Container.Resolve<IPresetDataService>();
            var presetData = await dataService.GetPresetDataAsync();

            if (presetData == null || presetData.Presets == null || !presetData.Presets.Any())
            {
                return defaultDate;
            }

            // string.Equals here is ordinal and case-sensitive, and a null p.Link never matches.
            var preset = presetData.Presets.FirstOrDefault(p => settingInteractionUri.Equals(p.Link));

            return preset.IsUnset ? defaultDate : preset.UpdateDateTime;
        }

        /// <summary>
        /// Returns the newest preset in the program's SettingsList. The Maybe is invalid when
        /// persistence is off, the list holder is null or it has no entries. Each caller recomputes
        /// this, reading PersistentConfiguration afresh.
        /// </summary>
        private Maybe<Preset> GetLatestProgramUpdate(Models.Backend.Program backendProgram)
        {
            var persistentConfiguration = _deviceSelectionService.PersistentConfiguration;
            var programSettings = backendProgram.SettingsList;
            if (programSettings == null || !persistentConfiguration)
            {
                return new MaybeBuilder<Preset>()
                    .WithIsValid(false)
                    .Build();
            }

            var presets = programSettings.ListOfSettings;
            if (presets == null || !presets.Any())
            {
                return new MaybeBuilder<Preset>()
                    .WithIsValid(false)
                    .Build();
            }

            // The list is non-empty here, so LastOrDefault returns a real entry. OrderBy is
            // stable, so among entries sharing the newest UpdateDate the later one in the list
            // wins: for UpdateDates ranked 2, 5, 5 the third entry is chosen.
            var latestPost = presets.OrderBy(program => program.UpdateDate).LastOrDefault();

            return new MaybeBuilder<Preset>()
                .WithIsValid(true)
                .WithWrappedObject(latestPost)
                .Build();
        }

	    /// <summary>
	    /// Callers must pass a non-null interaction; it counts as read once ReadOnText is set.
	    /// </summary>
	    private static bool IsSettingInteractionRead(SettingInteraction presetSettingInteraction)
	    {
	        return presetSettingInteraction.ReadOnText != null;
	    }

	    private string GetLocalizedProgramName(Models.Backend.Program backendProgram)
		{
			if(_localizationService == null)
			{
				return DeviceProgram.EmptyName;
			}

            return _localizationService.Text(backendProgram.Name);
		}

        /// <summary>
        /// programName starts as DeviceProgram.EmptyName and is replaced by the ProgramUtils table
        /// entry when the lookup succeeds. The result is then localized.
        /// </summary>
        private string GetProgramNamesForBrivivia(EnumPnlSignia programNumber)
        {
            var programName = DeviceProgram.EmptyName;
            var programUtils = new ProgramUtils();

            programUtils.ConfigureProgramNamesForSignia().TryGetValue(programNumber, out programName);

            return _localizationService.Text(programName);
        }

        /// <summary>
        /// Settings are chosen in order. A null service or program gives an invalid Maybe.
        /// Otherwise the newest SettingsList entry is used when one exists, else the preset fetched
        /// through PresetLink.
        /// </summary>
        private async Task<Maybe<DeviceSettings>> GetDeviceSettings(Models.Backend.Program backendProgram)
        {
            if (_deviceSelectionService == null || backendProgram == null)
			{
                return new MaybeBuilder<DeviceSettings>()
						.WithIsValid(false)
						.Build();
			}

            var latestProgramUpdate = GetLatestProgramUpdate(backendProgram);

            if (!latestProgramUpdate.IsValid)
            {
                return await GetDeviceSettingsFromPresetLink(backendProgram);
            }

            var latestPost = latestProgramUpdate.Object;

            return GetDeviceSettingsFromPreset(latestPost);
        }

        /// <summary>
        /// Volume and tinnitus come from the left or right fields chosen by PairedHiSide and are
        /// run through the slider conversion. Balance comes from ScValue, every equalizer band is
        /// set to its default, and the result is flagged as created by the HCP.
        /// </summary>
        private async Task<Maybe<DeviceSettings>> GetDeviceSettingsFromConfigFile(Foundation.Core.BusinessLayer.DataStructures.Program programUpdate)
        {
            var persistentConfiguration = _deviceSelectionService.PersistentConfiguration;

            var deviceSettingsBuilder = new DeviceSettingsBuilder()
                .WithIsPersistent(persistentConfiguration);

            var deviceSpatialConfigurator = DeviceSpatialConfigurator.FromDirectionZoom((DeviceZoom?) (DeviceZoom) (-1), null);
            var pairedHiSide = AppContainer.Container.Resolve<Foundation.Core.BusinessLayer.DBManager.IFoundationConfigurationManager>().PairedHiSide;

            var vcValue = DeviceVolume.VolumeMiddleValue;
            var tinnitusValue = DeviceTinnitus.TinnitusSliderMiddleValue;
            // Only Left selects the left values; Right and any other side both use the right
            // values.
            if(pairedHiSide == Foundation.Core.BusinessLayer.Configuration.EnumEarSide.Left )
	        {
                vcValue = programUpdate.VcValueLeft;
                tinnitusValue = programUpdate.TinnitusValueLeft;
	        }
            else if (pairedHiSide == Foundation.Core.BusinessLayer.Configuration.EnumEarSide.Right  )
	        {
                vcValue = programUpdate.VcValueRight;
                tinnitusValue = programUpdate.TinnitusValueRight;
	        }
            else
	        {
                vcValue = programUpdate.VcValueRight;
                tinnitusValue = programUpdate.TinnitusValueRight;
            }

            var volume = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(vcValue);
            var tinnitus = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(tinnitusValue);
            var banddEqualizerDefaultValue = DeviceBandEqualizer.BandEqualizerDefaultValue;
            var equalizer1 = banddEqualizerDefaultValue;
            var equalizer2 = banddEqualizerDefaultValue;
            var equalizer3 = banddEqualizerDefaultValue;
            var equalizer4 = banddEqualizerDefaultValue;

            var deviceSettings = deviceSettingsBuilder
                .WithVolume(volume)
                .WithTinnitus(tinnitus)
                .WithBalance(programUpdate.ScValue)
                .WithSpatialConfigurator(deviceSpatialConfigurator)
                .WithIsCreatedByHCP(true)
                .WithEqualizer1(equalizer1)
                .WithEqualizer2(equalizer2)
                .WithEqualizer3(equalizer3)
                .WithEqualizer4(equalizer4)
                .Build();

            return new MaybeBuilder<DeviceSettings>()
                .WithIsValid(true)
                .WithWrappedObject(deviceSettings)
                .Build();
        }

        /// <summary>
        /// A null Zoom stays null in the spatial configurator, and a null Tinnitus becomes
        /// TinnitusSliderMiddleValue before conversion. The four equalizer values are copied
        /// unchanged, and IsPersistent mirrors PersistentConfiguration.
        /// </summary>
        private Maybe<DeviceSettings> GetDeviceSettingsFromPreset(Preset programUpdate)
        {
            var persistentConfiguration = _deviceSelectionService.PersistentConfiguration;

            var deviceSettingsBuilder = new DeviceSettingsBuilder()
                .WithIsPersistent(persistentConfiguration);

            var deviceSpatialConfigurator = DeviceSpatialConfigurator.FromDirectionZoom(programUpdate.Zoom == null ? (DeviceZoom?) null : (DeviceZoom) programUpdate.Zoom, programUpdate.Direction);
            var volumeFromCache = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(programUpdate.Volume);
            var tinnitusFromCache = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(programUpdate.Tinnitus ?? DeviceTinnitus.TinnitusSliderMiddleValue);
            var equalizer1 = programUpdate.Equalizer1;
            var equalizer2 = programUpdate.Equalizer2;
            var equalizer3 = programUpdate.Equalizer3; 
            var equalizer4 = programUpdate.Equalizer4;

            var deviceSettings = deviceSettingsBuilder.WithVolume(volumeFromCache)
                .WithTinnitus(tinnitusFromCache)
                .WithBalance(programUpdate.Balance)
                .WithSpatialConfigurator(deviceSpatialConfigurator)
                .WithIsCreatedByHCP(true)
                .WithEqualizer1(equalizer1)
                .WithEqualizer2(equalizer2)
                .WithEqualizer3(equalizer3)
                .WithEqualizer4(equalizer4)
                .Build();

            return new MaybeBuilder<DeviceSettings>()
                .WithIsValid(true)
                .WithWrappedObject(deviceSettings)
                .Build();
        }

        /// <summary>
        /// An empty PresetLink or a preset reported as unset yields an invalid Maybe. Otherwise the
        /// fetched preset's settings are flagged IsCreatedByHcp and returned as valid.
        /// </summary>
        private async Task<Maybe<DeviceSettings>> GetDeviceSettingsFromPresetLink(Models.Backend.Program backendProgram)
        {
            if (string.IsNullOrEmpty( backendProgram.PresetLink))
			{
                return new MaybeBuilder<DeviceSettings>()
						.WithIsValid(false)
						.Build();
			}

            var dataService = AppContainer.Container.Resolve<IPresetDataService>();
            var preset = await dataService.GetPresetAsync(backendProgram.PresetLink);

            if (preset.IsUnset)
            {
                return new MaybeBuilder<DeviceSettings>()
                    .WithIsValid(false)
                    .Build();
            }

            var deviceSettings = preset.Settings;
            deviceSettings.IsCreatedByHcp = true;

            return new MaybeBuilder<DeviceSettings>()
                .WithIsValid(true)
                .WithWrappedObject(deviceSettings)
                .Build();
        }

        /// <summary>
        /// Finds the interaction for the newest SettingsList entry. Each early return hands back
        /// the Maybe from a bare MaybeBuilder build, which GetFromAsync then checks through
        /// IsValid.
        /// </summary>
        private async Task<Maybe<SettingInteraction>> GetPresetSettingForProgramAsync(Models.Backend.Program backendProgram)
        {
            var settingInteraction = new MaybeBuilder<SettingInteraction>().Build();
            if (_deviceSelectionService == null)
            {
                return settingInteraction;
            }

            var persistentConfiguration = _deviceSelectionService.PersistentConfiguration;
            if (!persistentConfiguration)
            {
                return settingInteraction;
            }

            var programSettings = backendProgram.SettingsList;
            if (programSettings == null)
            {
                return settingInteraction;
            }

            var presets = programSettings.ListOfSettings;
            if (presets == null || !presets.Any())
            {
                return settingInteraction;
            }

            // Uses the same newest-by-UpdateDate rule as GetLatestProgramUpdate, so both pick the
            // same entry. The list is non-empty here, so LastOrDefault returns an element.
            var latestProgramUpdateId = presets.OrderBy(program => program.UpdateDate).LastOrDefault().Id;

            return await GetSettingInteractionMaybeForPresetId(latestProgramUpdateId);
        }

        private async Task<Maybe<SettingInteraction>> GetSettingInteractionMaybeForPresetId(int? presetId)
        {
            return await _settingsInteractionDataService.GetSettingInteractionForIdAsync(presetId);
        }
			
		/// <summary>
		/// The unaccepted-mark suffix is stripped from the name, and Link serves as both link and
		/// URI. Current settings go in as the cached settings that GetFromAsync later prefers, and
		/// EmployeeSettings become the defaults.
		/// </summary>
		public Models.Backend.Program GetFrom(DeviceProgram deviceProgram)
		{
            var nameWithoutMarkAsUnacceptedSuffix = Setting.GetNameWithoutMarkAsUnacceptedSuffix(deviceProgram.Name);

			return new ProgramBuilder()
                .WithName(nameWithoutMarkAsUnacceptedSuffix)
				.WithLink(deviceProgram.Link)
				.WithUri(deviceProgram.Link)
                .WithPresetLink(deviceProgram.PresetLink)
                .WithSettingInteractionLink(deviceProgram.SettingInteractionUri)
				.WithNumber(deviceProgram.Number)
                .WithTinnitusEnabled(deviceProgram.TinnitusEnabled)
                .WithDeviceSettingsFromCache(deviceProgram.Settings)
				.WithDefaultSettings(deviceProgram.EmployeeSettings)
				.Build();
		}

        /// <summary>
        /// A null program yields an empty DeviceProgram. Otherwise ProgramNameLabel picks the name,
        /// and the same settings object is also wrapped as valid default settings. The link is
        /// built from program.Id, and the program is marked accepted with no interaction URI, no
        /// preset link and DateTime.MinValue as its update date.
        /// </summary>
        public async Task<DeviceProgram> GetFromConfigFile(Foundation.Core.BusinessLayer.DataStructures.Program program)
        {
            if(program == null)
			{
				return new DeviceProgramBuilder().Build();
			}

            var localizedProgramName = GetProgramNamesForBrivivia((EnumPnlSignia) program.ProgramNameLabel);
            var settingsMaybe = await GetDeviceSettingsFromConfigFile(program);
            var defaultSettingsMaybe = new MaybeBuilder<DeviceSettings>()
                .WithWrappedObject(settingsMaybe.Object)
                .WithIsValid(true)
                .Build();

            return new DeviceProgramBuilder()
                .WithName(localizedProgramName)
                .WithNumber(program.ProgramID)
                .WithLink(new ApiLink(program.Id.ToString()))
                .WithTinnitusEnabled(program.TinitusMaskerVcAvailable)
                .WithSettings(settingsMaybe.Object)
                .WithDefaultSettings(defaultSettingsMaybe)
                .WithAcceptedFlag(true)
                .WithSettingInteractionUri(null)
                .WithPresetLink(null)
                .WithUpdateDateTime(DateTime.MinValue)
                .Build();
        }
	}
}
