// Stand-in for ModernHttpClient.NativeMessageHandler. Requests go through the framework's own
// HttpClientHandler, with its default TLS certificate checks.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        /// <param name="throwOnCaptiveNetwork">Accepted and ignored: no captive-network check here.</param>
        /// <param name="customSSLVerification">Accepted and ignored: the framework's certificate validation applies.</param>
        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification)
        {
        }
    }
}
