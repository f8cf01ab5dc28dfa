/*
 * Gets the current culture and maps a neutral culture to a specific one.
 */
using System.Globalization;

namespace GalneNix.Services
{
    public interface ICultureService
    {
        CultureInfo GetCurrentCultureInfo();
        CultureInfo GetSpecificForNeutralCulture(CultureInfo neutralCultureInfo);
    }
}
