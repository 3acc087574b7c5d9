using System;
using System.Collections.Specialized;
using System.Net;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation
{
    public static class WebAppLinkHandler
    {
        /// <summary>
        /// Name of the app launch param ("Url Queries") that is forwarded to all SSO urls handled.
        /// </summary>
        public const string AppParamsParameterName = "appParams";

        /// <summary>
        /// Name of the app launch param (search params) that is forwarded to all SSO urls handled.
        /// </summary>
        public const string AppSearchParamsParameterName = "appSearchParams";

        /// <summary>
        /// Name of the app launch param ("Query Fragments") that is forwarded to all SSO urls handled.
        /// </summary>
        public const string AppHashPathsParameterName = "appHashPaths";

        /// <summary>
        /// Name of the app launch param ("Query Fragments") that is forwarded to all SSO urls handled.
        /// </summary>
        public const string AppHashParamsParameterName = "appHashParams";

        /// <summary>
        /// A non-empty appParams value wins and all other parameters are ignored; otherwise search
        /// params, hash paths and hash params are applied in that order.
        /// </summary>
        public static Uri CombineAppLocationWithParams(Uri appLocationAddress, NameValueCollection launchParams)
        {
            string appParams = launchParams.Get(AppParamsParameterName);

            if (!string.IsNullOrEmpty(appParams))
            {
                return CombineAppLocationWithParams(appLocationAddress, appParams);
            }
            else
            {
                string appSearchParams = launchParams.Get(AppSearchParamsParameterName);
                if (!string.IsNullOrEmpty(appSearchParams))
                {
                    appLocationAddress = CombineAppLocationWithParams(appLocationAddress, appSearchParams);
                }

                string encodedAppHashPaths = launchParams.Get(AppHashPathsParameterName);
                if (!string.IsNullOrEmpty(encodedAppHashPaths))
                {
                    // Hash values arrive URL-encoded and are decoded before they are appended;
                    // search params are passed through unchanged.
                    string decodedAppHashPaths = WebUtility.UrlDecode(encodedAppHashPaths);
                    appLocationAddress = appLocationAddress.AppendParamToHashPaths(decodedAppHashPaths);
                }

                string encodedAppHashParams = launchParams.Get(AppHashParamsParameterName);
                if (!string.IsNullOrEmpty(encodedAppHashParams))
                {
                    string decodedAppHashParams = WebUtility.UrlDecode(encodedAppHashParams);
                    appLocationAddress = appLocationAddress.AppendParamToHashParams(decodedAppHashParams);
                }

                return appLocationAddress;
            }
        }

        public static Uri CombineAppLocationWithParams(Uri appLocationAddress, string appParams)
        {
            // An empty or null string returns the address untouched.
            if (string.IsNullOrEmpty(appParams))
            {
                return appLocationAddress;
            }

            return appLocationAddress.AppendParamToQueryComponent(appParams);
        }
    }
}
