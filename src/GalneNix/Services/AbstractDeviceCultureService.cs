/*
 * Base class for device culture services that combines language and country into one tag. For
 * example, language "EN" and country "us" give "en-US".
 */
namespace GalneNix.Services
{
    public abstract class AbstractDeviceCultureService : IDeviceCultureService
    {
        public abstract string DeviceLanguage { get; }
        public abstract string DeviceCountry { get; }

        public string DeviceLanguageAndCountry =>
            string.Format("{0}-{1}", DeviceLanguage.ToLowerInvariant(), DeviceCountry.ToUpperInvariant());
    }
}
