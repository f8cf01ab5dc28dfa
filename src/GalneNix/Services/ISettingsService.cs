/*
 * Manages settings data from the cache, online sources and the hearing instrument. It covers
 * selection, acceptance, reset to defaults, and lookup by link or by index. Related presets and
 * programs can be fetched for a setting. One setting can be stored, cleared, and applied through
 * an event, and the persistent case has its own selection and acceptance calls.
 */
namespace GalneNix.Services
{
    using System;
    using System.Threading.Tasks;
    using Telravio.Core.Patterns;
    using Models;
    using Models.EventArgs;

    public interface ISettingsService
    {
        event EventHandler<SettingChangedArgs> SettingsChanged;

        event EventHandler<InAppNotificationArgs> ShowInAppNotification;

        Task<SettingsData> GetSettingsAsync();

        Task<SettingsData> GetSettingsOnlineAsync();

        Task AcceptSettingAsync(ISetting settingToAccept);

        Task<Maybe<Setting>> GetSelectedSettingAsync();

        /// <summary>
        /// Returns void, so callers cannot await it despite the Async suffix.
        /// </summary>
        void FindNewSettingsAsync();

        Task<SettingsData> GetSettingsFromHi();

        Task SelectSettingAsync(ISetting settingToSelect);

        Task<Maybe<ISetting>> FindAsync(string settingLink);

        Task UpdateSettingOnlineAsync(string settingLink);

        Task<Maybe<ISetting>> ResetSettingsAsync(ApiLink settingLink);

        Task SelectSettingPersistentCaseProtection(ISetting setting);
        Task AcceptSettingPersistentCaseProtection(ISetting setting);

        Task<int> GetIndexOfAsync(ApiLink settingLink);

        Task ResetToSettingsDefaults(ISetting settingToReset);

        Task<DevicePreset> GetPresetForSetting(ISetting settingToAccept);

        Task<DeviceProgram> GetProgramForSettingAsync(ISetting settingToAccept);

        Task<bool> IsCurrentlySelectedSettingIsSameInPersistentCase(ISetting setting);

        ISetting StoredSetting { get; set; }

		void ClearStoredSettting();

        event EventHandler ApplyStoredSetting;

        void RaiseApplyStoredSettingEvent();
    }
}
