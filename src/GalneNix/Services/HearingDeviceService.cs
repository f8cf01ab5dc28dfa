/*
 * Derives the current hearing device and its feature flags from a journey, then pushes the brand
 * and paired side into the foundation configuration. SetCurrentHearingDevice runs when called
 * directly, or on each JourneyDataChanged after RegisterForJourneyChanged. It reads the first
 * device selection, prefers the right device over the left and copies that device's feature flags.
 * It then builds the device info, sets the app brand and paired side, and raises DeviceChanged.
 * The private tuple helper stores the chosen selection in _deviceSelection, which TeleCareVersion,
 * CompanyCode, the brand and the paired side all read.
 */
using System;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using System.Linq;

namespace GalneNix.Services
{
    public class HearingDeviceService : IHearingDeviceService
    {
        /// <summary>
        /// Set as a side effect of CurrentHearingDeviceTuple. It stays unchanged when the journey
        /// or its selection list is null, so an earlier value can remain, and an empty list sets it
        /// to null.
        /// </summary>
        DeviceSelection _deviceSelection;
        HearingDevice _device;
		readonly IFoundationConfigurationManager _foundationConfigurationManager;

		public bool PersistentConfiguration { get; private set; }

		public event EventHandler<HearingDevice> DeviceChanged;
		public HearingDeviceService(IFoundationConfigurationManager foundationConfigurationManager)
        {
            _foundationConfigurationManager = foundationConfigurationManager;
        }

        /// <summary>
        /// None until a device selection has been read.
        /// </summary>
        public TeleCareVersion TeleCareVersion {
            get {
                if (_deviceSelection == null)
                {
                    return TeleCareVersion.None;
                }

                return _deviceSelection.TeleCareVersion;
            }
        }

        /// <summary>
        /// The right device's code wins, and the left device's code is used only when there is no
        /// right device.
        /// </summary>
        public CompanyCode CompanyCode
        {
            get
            {
                if (_deviceSelection == null)
                {
                    return CompanyCode.UNSPECIFIED;
                }

                var device = _deviceSelection.RightDevice ?? _deviceSelection.LeftDevice;

                if (device == null)
                {
                    return CompanyCode.UNSPECIFIED;
                }

                return device.CompanyCode;
            }
        }

        /// <summary>
        /// Maps the company code to a brand, and codes not listed fall back to the default brand.
        /// Example: with no device selection, CompanyCode is UNSPECIFIED and the default brand is
        /// returned.
        /// </summary>
        public EnumBrand CurrentDeviceBrand
        {
			get {
				var defaultBrand = EnumBrand.Brand_Siemens;
				var deviceBrand = defaultBrand;

				switch (CompanyCode) {
					case CompanyCode.UNSPECIFIED:
					case CompanyCode.TALTALIN:
						deviceBrand = EnumBrand.Brand_Siemens;
						break;
					
					case CompanyCode.EVVIDOR:
						deviceBrand = EnumBrand.Brand_Rexton;
						break;

					case CompanyCode.MIDANEX:
						deviceBrand = EnumBrand.Brand_Hansaton;
						break;

					case CompanyCode.AUDIOSERVICE:
						deviceBrand = EnumBrand.Brand_Audioservice;
						break;

					case CompanyCode.BASIC_SIEMENS:
						deviceBrand = EnumBrand.Brand_BasicSiemens;
						break;

					case CompanyCode.A_AND_M:
						deviceBrand = EnumBrand.Brand_A_and_M;
						break;

					case CompanyCode.BASIC_CONNEXX:
						deviceBrand = EnumBrand.Brand_BasicConnexx;
						break;

					case CompanyCode.JALLEDEX:
						deviceBrand = EnumBrand.Brand_Symphonix;
						break;

					case CompanyCode.SYLEVO:
						deviceBrand = EnumBrand.Brand_MiracleEar;
						break;

					case CompanyCode.DRAMEZA:
						deviceBrand = EnumBrand.Brand_RION;
						break;

					case CompanyCode.ALREZA:
						deviceBrand = EnumBrand.Brand_Costco;
						break;

					case CompanyCode.BASIC_SYLEVO:
						deviceBrand = EnumBrand.Brand_BasicMiracleEar;
						break;

					case CompanyCode.MELSALIA:
						deviceBrand = EnumBrand.Brand_Audionova;
						break;

					case CompanyCode.TEST:
						deviceBrand = EnumBrand.Brand_Test;
						break;

					case CompanyCode.INVALID:
						deviceBrand = EnumBrand.Brand_Invalid;
						break;

					case CompanyCode.UNKNOWN:
						deviceBrand = EnumBrand.Brand_Unknown;
						break;

					case CompanyCode.BRAND_NEUTRAL:
						deviceBrand = EnumBrand.BrandNeutral;
						break;

					default:
						deviceBrand = defaultBrand;
						break;
				}

				return deviceBrand;
            }
        }

        public bool RemoteFittingEnabled { get; private set; }
        public bool IntelliZoomEnabled { get; private set; }
        public bool IntelliSideEnabled { get; private set; }
        public bool BluetoothEnabled { get; private set; }
        public bool SoundBalanceEnabled { get; private set; }
        public bool ProgramSwitchEnabled { get; private set; }

        /// <summary>
        /// Replaced with a NoneHearingDeviceInfo whenever no usable device is found.
        /// </summary>
        public HearingDeviceInfo CurrentDeviceInfo { get; set; }

        /// <summary>
        /// Needs both sides present with the same model, compared on the trimmed text before the
        /// first opening parenthesis. Example: "X 7 (L)" and "X 7 (R)" both become "X 7" and match,
        /// while a missing side returns false. This call reads the device selection again.
        /// </summary>
        bool ShouldEnableIntelliZoom(Journey currentJourney) {
            var maybe = CurrentHearingDeviceTuple(currentJourney);
            if (!maybe.IsValid) {
                CurrentDeviceInfo = new NoneHearingDeviceInfo();
                Log.Warning("No devices available");
                return false;
            }
            var tuple = maybe.Object;
            var leftDevice = tuple.leftDevice;
            var rightDevice = tuple.rightDevice;
            if (leftDevice == null || rightDevice == null) {
                return false;
            }

            var rightModel = rightDevice.Model.Split('(')[0].Trim();
            var leftModel = leftDevice.Model.Split('(')[0].Trim();
            return rightModel.Equals(leftModel);
        }

        /// <summary>
        /// On failure only the device info is reset; the flags, _device and the configuration keep
        /// their earlier values and no event is raised.
        /// </summary>
        public void SetCurrentHearingDevice(Journey currentJourney)
        {
            var maybe = GetCurrentHearingDevice(currentJourney);
            if (!maybe.IsValid)
            {
                CurrentDeviceInfo = new NoneHearingDeviceInfo();
                Log.Warning("No devices available");
                return;
            }
            _device = maybe.Object;
            RemoteFittingEnabled = _device.RemoteFittingEnabled;
            // Both the device's own flag and the matching-model check must be true.
            IntelliZoomEnabled = _device.IntelliZoomEnabled && ShouldEnableIntelliZoom(currentJourney);
            IntelliSideEnabled = _device.IntelliSideEnabled;
            BluetoothEnabled = _device.BluetoothEnabled;
            SoundBalanceEnabled = _device.SoundBalanceEnabled;
            ProgramSwitchEnabled = _device.ProgramSwitchEnabled;

            CurrentDeviceInfo = new HearingDeviceInfoBuilder()
                .WithManufacturer(_device.Manufacturer)
                .WithModel(_device.Model)
                .Build();

			// Both read _deviceSelection, which GetCurrentHearingDevice has just set, so they must
			// come after it.
			ConfigureBrandIntoFoundation();
			ConfigurePairedSide();

			NotifyDeviceChanged(_device);
        }

		void ConfigureBrandIntoFoundation()
		{
			var brand = CurrentDeviceBrand;

			// The brand is written both to the static AppData and to the foundation configuration
			// manager.
			AppData.ApplicationBrand = brand;
			_foundationConfigurationManager.AppBrand = brand;
		}

		/// <summary>
		/// Example: only a left device gives Left, a device on both sides gives Both, and only a
		/// right device gives Right.
		/// </summary>
		void ConfigurePairedSide()
		{
			var rightDevice = _deviceSelection.RightDevice;
			var leftDevice = _deviceSelection.LeftDevice;

			if (rightDevice != null && leftDevice != null)
			{
				_foundationConfigurationManager.PairedHiSide = EnumEarSide.Both;
				return;
			}

			if (rightDevice == null && leftDevice != null)
			{
				_foundationConfigurationManager.PairedHiSide = EnumEarSide.Left;
				return;
			}

			if (rightDevice != null && leftDevice == null)
			{
				_foundationConfigurationManager.PairedHiSide = EnumEarSide.Right;
				return;
			}

			_foundationConfigurationManager.PairedHiSide = EnumEarSide.None;
		}

		/// <summary>
		/// Returns the right device, or the left device when there is no right one. An invalid
		/// result also resets CurrentDeviceInfo.
		/// </summary>
		public Maybe<HearingDevice> GetCurrentHearingDevice(Journey currentJourney)
        {
            var maybe = CurrentHearingDeviceTuple(currentJourney);

            if (!maybe)
            {
                CurrentDeviceInfo = new NoneHearingDeviceInfo();
                Log.Warning("No devices available");
                return new MaybeBuilder<HearingDevice>()
                    .WithIsValid(false)
                    .Build();
            }
            var tuple = maybe.Object;

            return new MaybeBuilder<HearingDevice>()
                .WithIsValid(true)
                .WithWrappedObject(tuple.finalDevice)
                .Build();
        }

        /// <summary>
        /// Each missing step gives the same invalid Maybe: no journey, no selection list, an empty
        /// list, or no device on either side. Only the first selection is used, and
        /// PersistentConfiguration is updated even when both devices then turn out to be missing.
        /// </summary>
        Maybe<HearingDevicesTuple> CurrentHearingDeviceTuple(Journey currentJourney)
        {
            var errorMaybe = new MaybeBuilder<HearingDevicesTuple>().WithIsValid(false).Build();
            if (currentJourney == null)
            {
                Log.Warning("No journey data available (, yet)");

                return errorMaybe;
            }

            var deviceSelections = currentJourney.DeviceSelections;
            if (deviceSelections == null)
            {
                Log.Warning("No devices set");

                return errorMaybe;
            }

            _deviceSelection = deviceSelections.FirstOrDefault();
            if (_deviceSelection == null)
            {
                Log.Warning("No devices set");

                return errorMaybe;
            }

			PersistentConfiguration = _deviceSelection.PersistentConfiguration;

			var rightDevice = _deviceSelection.RightDevice;
            var leftDevice = _deviceSelection.LeftDevice;

            var finalDevice = rightDevice ?? leftDevice;

            if (finalDevice == null)
            {
                return errorMaybe;
            }
            var tuple = new HearingDevicesTuple() {
                leftDevice = leftDevice,
                rightDevice = rightDevice,
                finalDevice = finalDevice
            };

            return new MaybeBuilder<HearingDevicesTuple>()
                .WithIsValid(true)
                .WithWrappedObject(tuple)
                .Build();
        }

        /// <summary>
        /// True only when the selection's version is TELECARE_2_0; with no selection the version is
        /// None, which gives false.
        /// </summary>
        public bool Is4BandEqualizerMode()
        {
			return TeleCareVersion.TELECARE_2_0.Equals(TeleCareVersion);
        }

        /// <summary>
        /// Each call adds another handler and none is removed, so the device is set once per
        /// registration on every change.
        /// </summary>
        public void RegisterForJourneyChanged(IJourneyDataService journeyDataService)
        {
            journeyDataService.JourneyDataChanged += OnJourneyDataChanged;

        }

        void OnJourneyDataChanged(object sender, Journey journey)
        {
            SetCurrentHearingDevice(journey);
        }

        /// <summary>
        /// Raises DeviceChanged with the stored _device, which is the same object passed in here.
        /// </summary>
        void NotifyDeviceChanged(HearingDevice device)
        {
            if (DeviceChanged == null) {
                return;
            }
			DeviceChanged(this, _device);
        }
    }
}
