/*
 * Posts a JSON string over HTTP using a new HttpClient for each call, which is disposed once the
 * response arrives. Any exception, such as a network failure or an invalid URL, is logged and
 * turned into a PreconditionFailed response, so callers check the status code instead of catching.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;

namespace GalneNix.Services
{
    public class WebClientService : IWebClientService
    {

        #region Public Methods

        private const string ContentTypeJson = "application/json";
        public async Task<HttpResponseMessage> PostJsonStringAsync( Uri url,
                                                                    string argsAsJson = "",
                                                                    string authToken = null )
        {
            try
            {
                HttpResponseMessage response;
                using ( HttpClient client = new HttpClient() )
                {
                    HttpRequestMessage message = new HttpRequestMessage( HttpMethod.Post, url )
                    {
                        Content = new StringContent( argsAsJson, Encoding.UTF8, ContentTypeJson )
                    };
                    message.Headers.Add( "Cache-Control", "no-cache" );
                    // The bearer header is added only for a non-empty token. The default null, or
                    // an empty string, sends no Authorization header.
                    if ( !string.IsNullOrEmpty( authToken ) )
                    {
                        message.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", authToken );
                    }
                    // ConfigureAwait(false) lets the method continue without returning to the
                    // caller's synchronization context.
                    response = await client.SendAsync( message ).ConfigureAwait( false );
                }
                return response;
            }
            catch ( Exception e )
            {
                Telravio.Core.Logging.Log.Exception( e );
                return new HttpResponseMessage( System.Net.HttpStatusCode.PreconditionFailed );
            }

        }
        #endregion

    }
}
