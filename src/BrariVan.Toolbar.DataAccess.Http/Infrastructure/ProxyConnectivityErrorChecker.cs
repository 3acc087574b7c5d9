/*
 * Detects HTTP 407 Proxy Authentication Required, either on a received response or nested inside a
 * failed request. The exception path is HttpRequestException, then its inner WebException, then
 * that exception's HttpWebResponse; if any link is missing, the result is false.
 */
using Autofac;
using System;
using System.Net;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class ProxyConnectivityErrorChecker : IProxyConnectivityErrorChecker
    {
        public bool IsProxyConnectivityErrorResponse(IResponse response)
        {
            return response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
        }

        public bool IsProxyConnectivityErrorException(Exception e)
        {
            var requestException = e as HttpRequestException;
            if (requestException == null)
                return false;

            WebException webException = requestException.InnerException as WebException;
            if (webException == null)
                return false;

            HttpWebResponse response = webException.Response as HttpWebResponse;
            if (response == null)
                return false;

            return response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
        }
    }
}
