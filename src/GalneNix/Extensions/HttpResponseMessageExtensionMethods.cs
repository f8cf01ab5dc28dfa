/*
 * Reads one string value from a JSON response body by key. The body is parsed as a dictionary with
 * the application's serialization service, and any failure is logged instead of thrown.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using GalneNix.Services;
using Autofac;
using Telravio.Core.Locator;

namespace GalneNix.Extensions
{
    public static class HttpResponseMessageExtensionMethods
    {
        public static async Task<string> ReadJsonStringValueFromResponseBody(this HttpResponseMessage response, string key)
        {
            ISerializationService serializationService;
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                serializationService = scope.Resolve<ISerializationService>();
            }

            string fallbackResult = string.Empty;
            try
            {
                string body = await response.Content.ReadAsStringAsync();
                var dictionary = await serializationService.ParseJsonStringAsync<IDictionary<string, object>>(body);

                object result;
                // A missing key gives an empty string, returned without logging. A null value is
                // logged and also becomes an empty string. A value that is not a string turns into
                // null through the as cast and is returned as null.
                var value = dictionary.TryGetValue(key, out result) ? result : string.Empty;
                var text = value as string;
                if (value == null)
                {
                    Log.Error($"Could not get value for key: {key}");
                    return fallbackResult;
                }
                return text;
            }
            catch (System.Exception ex)
            {
                // Read or parse failures, including a null dictionary reaching TryGetValue, are
                // logged and give an empty string.
                Log.Exception(ex);
                return fallbackResult;
            }
        }
    }
}
