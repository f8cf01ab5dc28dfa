/*
 * Contract for posting a JSON string to a URL, with an empty body and no bearer token by default.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
namespace GalneNix.Services
{
    public interface IWebClientService
    {
        Task<HttpResponseMessage> PostJsonStringAsync( Uri url,
                                                      string argsAsJson = "",
                                                      string authToken = null );
    }
}
