/*
 * Setting model that raises property change notifications. It carries device setting data, a
 * program number and Maybe-wrapped links to its base program and setting interaction. It also has
 * flags for acceptance, tinnitus, persistence, reset and automatic playback, and
 * ResetDataToDefaults resets its data.
 */
using System;
using System.ComponentModel;
using Telravio.Core.Patterns;

namespace GalneNix.Models
{
    public interface ISetting : INotifyPropertyChanged
    {
        DeviceSettings Data { get; set; }

        DateTime UpdateDate { get; }

        bool Accepted { get; set; }

        string Name { get; }

        string NameWithSuffixes { get; }

        ApiLink Link { get; }

        bool TinnitusEnabled { get; set; }

        bool IsPersistent { get; set; }

        int? Id { get; }

        Maybe<ApiLink> BaseProgramLink { get; }

        int ProgramNumber { get; set; }

        bool IsReset { get; set; }

        Maybe<ApiLink> SettingInteractionLink { get; }

        bool AutomaticallyPlayOnSelection { get; set; }

        void ResetDataToDefaults();
    }
}
