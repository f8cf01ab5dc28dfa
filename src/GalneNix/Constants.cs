/*
 * Gathers app-wide constants: regex patterns and two helpers that build them, slider limits and
 * step sizes, image file names, resource-name templates, notification and storage keys, and
 * message names. The nested DeepLink class joins parts under its scheme to build URIs and appends
 * query pairs to them. Its static readonly URIs are computed once, from the host and path
 * constants, when that class is first used. ThemeColor reads a color from the running app's
 * resources each time it is called. Because the class is marked obsolete, each use of it gives a
 * compiler warning.
 */
using System;
using Xamarin.Forms;
namespace GalneNix
{
    [Obsolete("Do not add but rather extract into semantic objects")]
    public class Constants
    {
        /// <summary>
        /// Captures one or more ASCII digits in a group named "number", so a match result can read
        /// the digits by that name.
        /// </summary>
        public const string RegexForAnyNumber = @"(?<number>[0-9]+)";
        public const string DefaultCustomerCountry = "en";

        public const double DeviceVolumeMinThreshold = 0.5; 
        public const double DeviceVolumeMaxThreshold = 1.0;

        /// <summary>
        /// The 16.0 makes this a floating-point division, about 1.778. Writing 16 / 9 would be
        /// integer division and give 1.
        /// </summary>
        public const double VideoRatio = 16.0 / 9;

        public const int VideoMargin = 32;

        /// <summary>
        /// The prefix is inserted without escaping, so any regex metacharacters in it act as
        /// pattern syntax. For example, "Music" gives "^Music".
        /// </summary>
        static public string PrefixRegexFor(string prefix)
        {
            return string.Format(@"^{0}", prefix);
        }

        /// <summary>
        /// Builds on PrefixRegexFor and adds a literal asterisk and an end anchor. For example,
        /// "Spatial" becomes "^Spatial\*$", which matches only the text "Spatial*".
        /// </summary>
        static public string RegexForSpatialConfigurationProgramWithNumberSuffix(string prefixName)
        {
            return string.Format(@"{0}\*$", PrefixRegexFor(prefixName));
        }

        public static readonly string CountryCodeJapan = "+81";
        public static readonly string RemoteTuningUpdateSource = "ic_remote_update.png";
        public static readonly string DecreaseVolumeImageSource = "ic_volume_down.png";
        public static readonly string IncreaseVolumeImageSource = "ic_volume_up.png";
        public static readonly string DecreaseTinnitusImageSource = "tinnitus_minus.png";
        public static readonly string IncreaseTinnitusImageSource = "tinnitus_plus.png";
        public static readonly string DecreaseSoundBalanceImageSource = "ic_soundBalance_minus.png";
        public static readonly string IncreaseSoundBalanceImageSource = "ic_soundBalance_plus.png";
        public static readonly string AdvancedViewInfoButtonImageSource = "ic_setup_device.png";
        public static readonly string AppInfoButtonImageSource = "table_app_info.png";
        public static readonly string ImprintInfoButtonImageSource = "table_imprint.png";
        public static readonly string AppVersionInfoButtonImageSource = "table_app_version.png";
        public static readonly string PrivacyPolicyInfoButtonImageSource = "table_data_protection.png";
        public static readonly string TermsAndConditionsInfoButtonImageSource = "table_terms_conditions.png";
        public static readonly string OptOutAnalyticsImageSource = "ic_analytics_optout.png";
        /// <summary>
        /// Day, month and four-digit year, separated by dots.
        /// </summary>
        public static readonly string StatisticsDateTimeFormate = "dd.MM.yyyy";
        public static readonly string LeftArrowImageSource = "ic_button_left.png";
        public static readonly string RightArrowImageSource = "ic_button_right.png";
        /// <summary>
        /// The volume, balance and tinnitus sliders each move in steps of one. The balance range is
        /// 0 to 15 and the TV box volume range is 0 to 18.
        /// </summary>
        public static readonly int VolumeSliderStepSize = 1;
        public static readonly int VideoCallAcceptanceTimeOutDuration = 60;
        public static readonly int BalanceMinValue = 0;
        public static readonly int BalanceMaxValue = 15;
        public static readonly int TvBoxVolumeMinValue = 0;
        public static readonly int TvBoxVolumeMaxValue = 18;
        public static readonly int BalanceSliderStepSize = 1;
        public static readonly int TinnitusSliderStepSize = 1;
        public static readonly int SpatialConfiguratorZoomDefaultValue = 0;
        /// <summary>
        /// The {0} slot is filled with string.Format. For example, formatting with
        /// DefaultCustomerCountry "en" gives "GalneNix.Resources.Legal.en.use.html". The same
        /// pattern holds for the three templates below.
        /// </summary>
        public static readonly string AppInfoHtmlFile = @"GalneNix.Resources.Legal.{0}.use.html";
        public static readonly string PrivacyHtmlFile = @"GalneNix.Resources.Legal.{0}.privacy.html";
        public static readonly string TermsAndConditionsHtmlFile = @"GalneNix.Resources.Legal.{0}.terms_conditions.html";
        public static readonly string ConsentStatementTxtFile = @"GalneNix.Resources.Legal.{0}.consent_statement.txt";
        public static readonly string MessageKeyInNotification = "message";
        public static readonly string TypeKeyInNotification = "type";
        public static readonly string SettingKeyInNotification = "setting";
        public static readonly string ProgramKeyInNotification = "program";
		public static readonly string VoIPPayload = "payload";

        /// <summary>
        /// The two request codes differ, so a permission result can be matched to the request that
        /// caused it.
        /// </summary>
        public static readonly int PermissionRequestCodeVideoCall = 2;
        public static readonly int PermissionRequestCodePairingChannel = 100;

        public static readonly string NetworkProgramKeyInNotification = "NetworkProgram";
        public static readonly string UserDataKey = "UserData";
        public static readonly string UserPayloadKey = "data";

        #region Subordinate classes
        public class ActivityIntentKeys
        {
            public const string KeyURL = "url";
        }

        public class DeepLink
        {
            static string CreateUri(params string[] args)
            {
                if (args == null || args.Length == 0)
                {
                    return string.Empty;
                }
                string uri = DeepLink.SchemeUri;
                for (int i = 0; i < args.Length; i++)
                {
                    // The slash is added only between parts, so the URI never ends in "/".
                    uri = uri + args[i] + (i < args.Length - 1 ? "/" : "");
                }
                return uri;
            }

            public static string AddParameters(string baseString, params Tuple<string, string>[] parameters)
            {
                if (parameters == null || parameters.Length == 0)
                {
                    return baseString;
                }
                for (int i = 0; i < parameters.Length; i++)
                {
                    baseString = baseString +
                                             (i == 0 ? "?" : (i <= parameters.Length - 1 ? "&" : "")) +
                                              parameters[i].Item1 + "=" + parameters[i].Item2;
                }
                return baseString;
            }
            public const string Scheme = "x-brivivia-telecare";
            /// <summary>
            /// This is a const, so the static readonly URI fields below can use it safely whatever
            /// their order of initialization.
            /// </summary>
            public const string SchemeUri = "x-brivivia-telecare://";

            public const string HomeHost = "home";
            public const string ChatHost = "chat";
            public const string RemoteFittingHost = "remotefitting";
            public const string SigninHost = "signin";

            public const string HomeLessonsPath = "lessons";
            public const string HomeDevicePath = "device";

            public static readonly string ChatUri = CreateUri(ChatHost);

            public static readonly string HomeLessonUri = CreateUri(HomeHost, HomeLessonsPath);

            public static readonly string HomeDeviceUri = CreateUri(HomeHost, HomeDevicePath);

            public static readonly string RemoteFittingUri = CreateUri(RemoteFittingHost);

            public const string ParameterFieldType = "type";
            public const string ParameterFieldUri = "uri";
        }

        public class LocalValueConfig
        {
            /// <summary>
            /// The quoted characters are literals, so the 'Z' is written as text and no conversion
            /// is made. A value formatted with this pattern is only marked as UTC if it already is
            /// UTC. Milliseconds are kept to three digits.
            /// </summary>
            public const string DateTimeStoreFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";
        }

        public static class LocalValueKey
        {
            public const string DataLoaded = "DataLoaded";
            public const string ConnectedToHCP = "connectedToHCP";

            public const string UserName = "UserName";
            public const string Password = "UserPassword";
            public const string Provider = "CredentialProvider";

            public const string PushDeviceToken = "PushDeviceToken";
            public const string VoIPPushDeviceToken = "VoIPPushDeviceToken";

            /// <summary>
            /// The key text is spelled differently from the constant name. Lookups match on the
            /// text, so changing it changes which entry is addressed.
            /// </summary>
            public const string DeviceRegistrationRequired = "DeviceRegisterationRequired";

            public const string BackendBaseType = "BackendBaseType";
            public const string UserDefinedBackendUrl = "UserDefinedBackendUrl";
            public const string AccessTokenExpirationDate = "AccessTokenExpirationDate";
            public static readonly string DeviceVolumeValue = "DeviceVolumeValue";
            public static readonly string DeviceProgramSelected = "DeviceProgramSelected";
            public static readonly string DeviceBalanceValue = "DeviceBalanceValue";
            public static readonly string DeviceTinnitusValue = "DeviceTinnitusValue";
            public static readonly string DeviceObleVolumeValue = "DeviceObleVolumeValue";
            /// <summary>
            /// Unlike its neighbours, this key text has no "Device" prefix.
            /// </summary>
            public static readonly string DeviceMuteState = "MuteState";
            public static readonly string DeviceSpatialConfiguratorZoom = "DeviceSpatialConfiguratorZoom";
            public static readonly string DeviceSpatialConfiguratorDirection = "DeviceSpatialConfiguratorDirection";
            public static readonly string DeviceNeleState = "DeviceNeleState";

            public static readonly String NetworkProgrammerId = "NetworkProgrammerId";
            /// <summary>
            /// The key text does not follow the constant name. It is the text that identifies the
            /// entry, so the two must not be treated as interchangeable.
            /// </summary>
            public static readonly string TermsAndConditionsAcceptance = "IS_ACCEPT_TERMS";
            public static readonly string FirmwareUpdate322Acceptance = "IS_322_ACCEPT_TERMS";
            public const string ProgressState = "ProgressState";

            public static readonly string IsPrefittingNeedAssesmentSurveyStarted = "PrefittingNeedAssesmentSurveyStarted";
            public static readonly string IsPrefittingNeedAssesmentsurveyPosted = "PrefittingNeedAssesmentSurveyPosted";
            public const string DebugEducationalLessons = "DebugEducationLessons";
        }

		public class Messages
		{
			public const string BonusLessonConfigConfirmed = "BonusLessonConfigConfirmed";
            public const string InAppNotification = "InAppNotification";
            public const string UpdateBadgeIOS = "updateBadgeIOS";
            /// <summary>
            /// Inside Messages, this constant hides the outer DeepLink class. Its value is the
            /// message name "DeepLinking", not a URI.
            /// </summary>
            public const string DeepLink = "DeepLinking";
            public const string EnableKeyboardConnectButton = "EnableKeyboardConnectButton";
            public const string UpdateJourney = "UpdateLocalJourneyMessageKey";
		}

        public class WhiteLabel{
            /// <summary>
            /// Before the app instance exists, this returns an uninitialized Color value. After
            /// that, it reads "PrimaryAppColor" from the app's resources on every call.
            /// </summary>
            public static Color ThemeColor()
            {
                if (App.Instance == null)
                {
                    return new Color();
                }
                // If the resource key is missing or holds something other than a Color, the lookup
                // or the cast throws an exception. There is no fallback.
                return (Color)	App.Instance.Resources ["PrimaryAppColor"];
            }
        }
        #endregion
    }
}
