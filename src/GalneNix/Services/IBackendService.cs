/*
 * HTTP verbs against absolute Uris, each with an optional auth token that defaults to null. JSON
 * bodies default to an empty string and form posts take a string dictionary; every method returns
 * the raw HttpResponseMessage.
 */
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace GalneNix.Services
{
    public interface IBackendService
    {
        Task<HttpResponseMessage> GetAsync(Uri url, string authToken = null);

        Task<HttpResponseMessage> PostFormEncodedDictionaryAsync(Uri url, IDictionary<string, string> args, string authToken = null);

        Task<HttpResponseMessage> PostJsonStringAsync(Uri url, string argsAsJson = "", string authToken = null);

        Task<HttpResponseMessage> PutJsonStringAsync(Uri url, string argsAsJson = "", string authToken = null);

        Task<HttpResponseMessage> DeleteAsync(Uri url, string authToken = null);
    }
}
