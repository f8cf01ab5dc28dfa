using GalneNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GalneNix
{
    public static class UriExtension
    {
        /// <summary>
        /// Parameters in the URL are not automatically escaped. You may need to escape the parameters depending on their content.
        /// </summary>
        public static Uri AddOrReplaceQueryParameter(this Uri url, string key, string value)
        {
            // Null Uri returns null; a null key or value returns the Uri unchanged.
            if (url == null)
                return null;

            if (key != null && value != null)
                return new Uri(AddOrReplaceQueryParameter(url.AbsoluteUri, key, value));

            return url;
        }

        /// <summary>
        /// Returns all URL GET parameters from this Uri as a dictionary of key-value pairs
        /// https://stackoverflow.com/a/21756127/1068756
        /// </summary>
        public static Dictionary<string, string> GetParameters(this Uri url)
        {
            var queryDictONull = new Dictionary<string, string>();
            // Query begins with '?', so two parts exist only when a query is present; with no
            // query this returns null, not an empty dictionary.
            var parts = url.Query.Split('?');

            if (parts.Length == 2)
            {
                var queryElements = parts[1].Split('&');
                foreach (var element in queryElements)
                {
                    var keyValueElement = element.Split('=');
                    // Elements without exactly one '=' are skipped; a repeated key makes Add throw
                    // ArgumentException.
                    if (keyValueElement.Length == 2)
                    {
                        var key = System.Uri.UnescapeDataString(keyValueElement[0]);
                        var value = System.Uri.UnescapeDataString(keyValueElement[1]);
                        queryDictONull.Add(key, value);
                    }
                }
            }
            else
                queryDictONull = null;

            return queryDictONull;
        }

        /// <summary>
        /// Split URI into parts by delimiter /
        /// Example: "mobile_app/form/new/vhmh3sksuzayaph3ltud" => [mobile_app, form, new, vhmh3sksuzayaph3ltud]
        /// http://stackoverflow.com/questions/154177/how-do-i-programmatically-get-the-uri-of-a-file-opened-on-the-local-filesystem/154202#154202
        /// </summary>
        public static IList<string> GetPaths(this Uri url)
        {
            // Empty segments from leading, trailing or double slashes are dropped.
            return url.AbsolutePath.Split('/').Where(path => path != string.Empty).ToList();
        }

        private static string AddOrReplaceQueryParameter(string url, string key, string value)
        {
            // Key matching requires the whole key followed by '='. The key is not
            // regex-escaped, and an empty existing value is not replaced.
            if (url.Contains("?" + key + "=") || url.Contains("&" + key + "="))
            {
                return Regex.Replace(url, "([?&]" + key + ")=[^?&]+", "$1=" + value);
            }

            return url + (url.Contains("?") ? "&" : "?") + key + "=" + value;
        }

    }
}
