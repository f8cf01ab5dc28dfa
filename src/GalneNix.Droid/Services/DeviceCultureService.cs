/*
 * Both properties read CultureInfo.CurrentCulture on each call, so they follow a locale change
 * without caching, and an empty culture name gives an empty result.
 */
using System.Globalization;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The language and country of the device's locale (two letters each; empty when the locale names none).
    /// </summary>
    public class DeviceCultureService : AbstractDeviceCultureService
    {
        public override string DeviceLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                return culture.Name.Length == 0 ? string.Empty : culture.TwoLetterISOLanguageName;
            }
        }

        public override string DeviceCountry
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                // A neutral culture such as "de" names no region, so no country can be given.
                if (culture.IsNeutralCulture || culture.Name.Length == 0)
                {
                    return string.Empty;
                }
                // RegionInfo throws ArgumentException for a name it cannot map to a region, which
                // also gives an empty country.
                try
                {
                    return new RegionInfo(culture.Name).TwoLetterISORegionName;
                }
                catch (System.ArgumentException)
                {
                    return string.Empty;
                }
            }
        }
    }
}
