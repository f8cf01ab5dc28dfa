using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalneNix.Services;
using Telravio.Core.Utils;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The device's culture, matched against the cultures the app was given (the Droid Bootstrapper passes every
    /// culture the runtime knows): the full name (de-DE), then its language-script part, then its language; en-US
    /// when nothing matches.
    /// </summary>
    public class DroidCultureService : ICultureService
    {
        private readonly List<CultureInfo> _cultures;
        private readonly object _lock = new object();
        private string _matchedLocale;
        private CultureInfo _matchedCulture;

        public DroidCultureService(IEnumerable<CultureInfo> cultures)
        {
            // The invariant culture is no device locale.
            _cultures = cultures.Where(culture => culture.Name.Length > 0).ToList();
        }

        /// <summary>
        /// The device locale as Android spells it (de_DE) turned into a .NET name (de-DE). The match is kept until the
        /// locale changes (every localized text asks for it).
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var deviceLocale = CultureInfo.CurrentUICulture.Name.Replace("_", "-");
            lock (_lock)
            {
                if (_matchedCulture == null || _matchedLocale != deviceLocale)
                {
                    _matchedCulture = CultureUtils.GetCultureInfo(_cultures, deviceLocale);
                    _matchedLocale = deviceLocale;
                }
                return _matchedCulture;
            }
        }

        /// <summary>
        /// A neutral culture (de) becomes its specific default (de-DE) when the app knows that one; a specific culture
        /// stays itself.
        /// </summary>
        public CultureInfo GetSpecificForNeutralCulture(CultureInfo neutralCultureInfo)
        {
            if (neutralCultureInfo == null || !neutralCultureInfo.IsNeutralCulture)
            {
                return neutralCultureInfo;
            }
            try
            {
                var specific = CultureInfo.CreateSpecificCulture(neutralCultureInfo.Name);
                return _cultures.FirstOrDefault(culture => culture.Name == specific.Name) ?? neutralCultureInfo;
            }
            catch (CultureNotFoundException)
            {
                return neutralCultureInfo;
            }
        }
    }
}
