/*
 * Exposes read-only feature flags, brand, company code and TeleCare version for the current
 * hearing device. The current device is set from a Journey and can be looked up as a Maybe.
 * Journey changes are followed by registering with an IJourneyDataService, and the DeviceChanged
 * event carries the new HearingDevice.
 */
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Models;

namespace GalneNix.Services
{
    using System;
    using Telravio.Core.Patterns;
    using Enums;
    using Models;

    public interface IHearingDeviceService
    {
        bool RemoteFittingEnabled { get; }

        bool IntelliZoomEnabled { get; }

		bool IntelliSideEnabled{ get; }

        bool BluetoothEnabled { get; }

        CompanyCode CompanyCode { get; }

        bool SoundBalanceEnabled { get; }

        bool ProgramSwitchEnabled { get; }

        HearingDeviceInfo CurrentDeviceInfo { get; }

        bool PersistentConfiguration { get; }

        TeleCareVersion TeleCareVersion { get; }

        void SetCurrentHearingDevice(Journey currentJourney);

        bool Is4BandEqualizerMode();

        /// <summary>
        /// Returns Maybe, so callers must handle a journey that yields no device.
        /// </summary>
        Maybe<HearingDevice> GetCurrentHearingDevice(Journey currentJourney);

        void RegisterForJourneyChanged(IJourneyDataService journeyDataService);

        EnumBrand CurrentDeviceBrand { get; }

        event EventHandler<HearingDevice> DeviceChanged;
    }
}
