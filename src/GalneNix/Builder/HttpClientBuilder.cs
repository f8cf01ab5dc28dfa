/*
 * Creates an HttpClient on a ModernHttpClient NativeMessageHandler whose default headers carry the
 * app id, the secret key, the locale, a user agent and, when present, a bearer token. The With
 * calls only store values, and Build reads them all at once. Every value must therefore be set
 * before Build, and a client made earlier keeps the headers it was given. Each call to Build
 * returns a new client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using GalneNix.Enums;
using ModernHttpClient;

namespace GalneNix.Builder
{
    /// <summary>
    /// Builds HTTP client with all required headers.
    /// </summary>
    public class HttpClientBuilder
    {
        #region Constants

        private const string AppIdHeader = "application-id";
        private const string SecretKeyHeader = "secret-key";
        private const string UserAgentHeader = "User-Agent";

        #endregion

        #region Fields

        private string _accessToken;
        private Brand _appBrand;
        private string _appId;
        private string _appName;
        private string _appVersion;
        private string _locale;
        private string _secret;

        #endregion

        #region Public methods

        public HttpClientBuilder WithAccessToken(string accessToken)
        {
            _accessToken = accessToken;
            return this;
        }

        public HttpClientBuilder WithAppId(string appId)
        {
            _appId = appId;
            return this;
        }

        public HttpClientBuilder WithSecret(string secret)
        {
            _secret = secret;
            return this;
        }

        public HttpClientBuilder WithLocale(string locale)
        {
            _locale = locale;
            return this;
        }

        public HttpClientBuilder WithAppName(string appName)
        {
            _appName = appName;
            return this;
        }

        public HttpClientBuilder WithAppVersion(string appVersion)
        {
            _appVersion = appVersion;
            return this;
        }

        public HttpClientBuilder WithAppBrand(Brand appBrand)
        {
            _appBrand = appBrand;
            return this;
        }

        public HttpClient Build()
        {
            var httpClient = new HttpClient(new NativeMessageHandler(false, true));
            HttpRequestHeaders headers = httpClient.DefaultRequestHeaders;

            // Calling Remove before Add leaves exactly one value for the custom header.
            headers.Remove(AppIdHeader);
            headers.Add(AppIdHeader, _appId);

            headers.Remove(SecretKeyHeader);
            headers.Add(SecretKeyHeader, _secret);

            // The locale goes into Accept-Language as a single entry with no quality weight. The
            // StringWithQualityHeaderValue constructor rejects a null or empty locale, so
            // WithLocale has to be called before Build.
            var stringValue = new StringWithQualityHeaderValue(_locale);
            HttpHeaderValueCollection<StringWithQualityHeaderValue> acceptLanguage = headers.AcceptLanguage;
            acceptLanguage.Remove(stringValue);
            acceptLanguage.Add(stringValue);

            headers.Remove(UserAgentHeader);
            string userAgent = GenerateUserAgent();
            // TryAddWithoutValidation stores the string exactly as formatted instead of parsing it
            // into product tokens.
            headers.TryAddWithoutValidation(UserAgentHeader, userAgent);

            // A null or empty token leaves out the Authorization header entirely.
            if (!string.IsNullOrEmpty(_accessToken))
            {
                headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            }

            return httpClient;
        }

        #endregion

        #region Private Methods

        private string GenerateUserAgent()
        {
            // For example, an app name of Demo, version 2.1 and a brand value named Blue give
            // Demo/2.1(BLUE), with no space before the parenthesis.
            string brand = _appBrand.ToString().ToUpperInvariant();
            return string.Format("{0}/{1}({2})", _appName, _appVersion, brand);
        }

        #endregion
    }
}
