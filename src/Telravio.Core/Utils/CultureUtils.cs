/*
 * Picks a CultureInfo from a given set for an ISO culture string by trying ever shorter prefixes:
 * the whole string, then language-region, then the two-letter language. Each candidate must equal
 * a CultureInfo.Name exactly. If none does, en-US is returned and a warning is logged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;

namespace Telravio.Core.Utils
{
    public class CultureUtils
    {
        public static CultureInfo GetCultureInfo(IEnumerable<CultureInfo> availaCultureInfosQuery,
            string isoCultureAsString)
        {
            // The list is materialized once because it may be searched up to three times.
            var availaCultureInfos = availaCultureInfosQuery.ToList();

            // 1. try complete iso string, e.g. de-DE
            var cultureInfo = CultureInfoForCompleteIsoCultureString(availaCultureInfos, isoCultureAsString);
            if (cultureInfo != null) return cultureInfo;

            // 2. try en-UK from en-UK_...
            var cultureMaybe = 
                GetCultureInfoForPattern(isoCultureAsString, @"(^[a-zA-Z]{2}-[a-zA-Z]+)", availaCultureInfos);
            // Example: "de-DE_foo" misses step 1, the pattern captures "de-DE", and that culture
            // is returned if it is in the list.
            if (cultureMaybe) return cultureMaybe.Object;

            // 3. try en from en_...
            cultureMaybe =
                GetCultureInfoForPattern(isoCultureAsString, @"((^[a-zA-Z]{2}))", availaCultureInfos);
            // Names are compared case-sensitively. So "de-de" fails both earlier steps and can
            // only succeed here, as "de".
            if (cultureMaybe) return cultureMaybe.Object;

            return CreateFallbackCultureInfo(isoCultureAsString);
        }

        private static Maybe<CultureInfo> GetCultureInfoForPattern(string isoCultureAsString, string pattern,
            IEnumerable<CultureInfo> availaCultureInfos)
        {
            var match = Regex.Match(isoCultureAsString, pattern);

            if (DidNotFindPatternInIsoCultureString(match))
            {
                return new MaybeBuilder<CultureInfo>().Build();
            }

            var completeCulturId = match.Groups[1].Value;
            var cultureInfo = CultureInfoForCompleteIsoCultureString(availaCultureInfos, completeCulturId);

            if (cultureInfo == null)
            {
                return new MaybeBuilder<CultureInfo>().Build();
            }

            return new MaybeBuilder<CultureInfo>().WithIsValid(true).WithWrappedObject(cultureInfo).Build();
        }

        private static bool DidNotFindPatternInIsoCultureString(Match match)
        {
            // A failed match has Length 0, and any successful match of either pattern is at least
            // two characters long, so this amounts to checking Success.
            return match.Length < 2;
        }

        private static CultureInfo CreateFallbackCultureInfo(string isoCultureAsString)
        {
            var us = new CultureInfo("en-US");
            Log.Warning($"Could not provide culture for ISO: {isoCultureAsString}");
            return us;
        }

        private static CultureInfo CultureInfoForCompleteIsoCultureString(IEnumerable<CultureInfo> availaCultureInfos,
            string isoCultureAsString)
        {
            // object.Equals on two strings compares them ordinally and case-sensitively. The
            // result is null when no name matches.
            return availaCultureInfos.FirstOrDefault(info => object.Equals(info.Name, isoCultureAsString));
        }
    }
}
