/*
 * Extension helpers that read query parameters from a Uri and return new Uris with a parameter
 * added to the query, to the path inside the fragment or to a query inside the fragment. Each
 * builder copies the input into a UriBuilder, edits one component as a string and returns the
 * rebuilt Uri, leaving the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class UriExtensions
    {
        public static IDictionary<string, string> GetUrlParameters(this Uri uri)
        {
            var urlParameters = HttpUtility.ParseQueryString(uri.Query);
            // Null or blank keys are dropped, such as the null key that ParseQueryString gives a
            // bare value without "=". For a repeated key, Get returns the values joined by commas,
            // so each key appears once.
            return urlParameters.AllKeys.Where(s => !string.IsNullOrWhiteSpace(s))
                                        .Select(paramKey => new KeyValuePair<string, string>(paramKey, urlParameters.Get(paramKey)))
                                        .ToDictionary(p => p.Key, p => p.Value);
        }

        public static Uri AppendParamToQueryComponent(this Uri uri, string param)
        {
            var uriBuilder = new UriBuilder(uri);
            // The leading "?" is trimmed in both branches, so the result is "a=1&b=2" whether or
            // not Query includes it, and a trailing "&" is not doubled.
            if (string.IsNullOrEmpty(uriBuilder.Query.TrimStart('?')))
            {
                uriBuilder.Query = param;
            }
            else
            {
                uriBuilder.Query = uriBuilder.Query.TrimStart('?').TrimEnd('&') + "&" + param;
            }

            return uriBuilder.Uri;
        }

        public static Uri AppendParamToHashPaths(this Uri uri, string param)
        {
            var uriBuilder = new UriBuilder(uri);

            var hashValue = uriBuilder.Fragment.TrimStart('#');
            if (string.IsNullOrEmpty(hashValue))
            {
                uriBuilder.Fragment = "/" + param.TrimStart('/');
            }
            else
            {
                // split by query and path
                var queryIndex = hashValue.IndexOf('?');
                if (queryIndex >= 0)
                {
                    // E.g. fragment "#/home/?x=1" with "p" gives "/home/p?x=1", keeping the
                    // fragment's query after the new segment.
                    uriBuilder.Fragment = hashValue.Substring(0, queryIndex).TrimEnd('/') + "/" + param + hashValue.Substring(queryIndex);
                }
                else
                {
                    uriBuilder.Fragment = hashValue.TrimEnd('/') + "/" + param;
                }
            }

            return uriBuilder.Uri;
        }

        public static Uri AppendParamToHashParams(this Uri uri, string param)
        {
            var uriBuilder = new UriBuilder(uri);

            var hashValue = uriBuilder.Fragment.TrimStart('#');
            if (string.IsNullOrEmpty(hashValue))
            {
                uriBuilder.Fragment = "?" + param;
            }
            else if (hashValue.IndexOf('?') >= 0)
            {
                // E.g. "#/home?a=1" with "b=2" gives "/home?a=1&b=2"; a fragment without "?", such
                // as "#/home", gives "/home?b=2".
                uriBuilder.Fragment = hashValue.TrimEnd('&') + "&" + param.TrimStart('&');
            }
            else
            {
                uriBuilder.Fragment = hashValue + "?" + param;
            }

            return uriBuilder.Uri;
        }

        public static Uri AddParameter(this Uri url, string paramName, string paramValue)
        {
            if (url.IsAbsoluteUri)
            {
                return AddParameterToAbsoluteUri(url, paramName, paramValue);
            }

            return AddParameterToRelativeUrl(url, paramName, paramValue);
        }

        private static Uri AddParameterToRelativeUrl(Uri relativeUri, string paramName, string paramValue)
        {
            // The relative Uri is resolved against a placeholder absolute base so UriBuilder can
            // edit it; only PathAndQuery is kept afterwards, so the base host and any fragment are
            // dropped.
            var uri = new Uri(new Uri("dirty://hack/"), relativeUri);
            return new Uri(AddParameterToAbsoluteUri(uri, paramName, paramValue).PathAndQuery, UriKind.Relative);
        }

        private static Uri AddParameterToAbsoluteUri(Uri url, string paramName, string paramValue)
        {
            var uriBuilder = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            // Assigning by name replaces every existing value of that parameter rather than adding
            // a second one.
            query[paramName] = paramValue;
            uriBuilder.Query = query.ToString();

            return uriBuilder.Uri;
        }

        public static string GetQueryParamValue(this Uri uri, string paramName)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            // Returns null when the parameter is absent, and comma-joined values when it is
            // repeated.
            return query.Get(paramName);
        }
    }
}
