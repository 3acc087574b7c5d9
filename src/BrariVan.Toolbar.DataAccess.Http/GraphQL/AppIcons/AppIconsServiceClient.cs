/*
 * Requests icons for all of the current user's applications, including hidden ones, from a GraphQL
 * endpoint in one GET. It turns each returned application into an AppIconsInfo with decoded icon
 * bytes. The query travels URL-escaped in the query string. The JSON answer binds to nested
 * classes that mirror the response path data.userDataFiltered.userApps[].application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AppIcons;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Json;
using BrariVan.Toolbar.Foundation.Serialization;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.GraphQL.AppIcons
{
    /// <summary>
    /// Some applications fetch their icons and icon updates via the GraphQL API.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppIconsServiceClient : IAppIconsServiceClient
    {
        //ENDPOINT DETAILS
        //REQUEST:  GET /tbws/api/user/graphql/current-user-apps?query={userDataFiltered(filter:{includeHidden:true}){userApps{application{applicationKey,icon24Base64,icon32Base64,icon64Base64,lastUpdated}}}}
        //RESPONSE: json
        private const string GraphQlApiUrl = "tbws/api/user/graphql/current-user-apps";
        /// <summary>
        /// Asks for three icon sizes and a last-update time per application key, matching the
        /// properties of the Application class below.
        /// </summary>
        private const string UserAppsQuery = "{userDataFiltered (filter: {includeHidden: true})" +
            "{ userApps { application { applicationKey, icon24Base64, icon32Base64, icon64Base64, lastUpdated }}}}";

        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// Created on first request with a 40-second timeout and no built-in retry, so one failed
        /// request ends the call.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClientLazy;

        public AppIconsServiceClient(IHttpClientFactory httpClientFactory, IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;

            _httpClientLazy = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                RequestOption.DisableKeepAlive,
                RequestOption.TimeoutIs40Sec,
                RequestOption.DisableRetry,
                allowAutoRedirect: true));
        }

        /// <summary>
        /// Builds the fixed query URL; Uri.EscapeUriString percent-encodes characters such as
        /// spaces so the query can travel in the URL.
        /// </summary>
        private static Uri BuildRelativeUrlWithFilterByAppKeys()
        {
            return new Uri(GraphQlApiUrl + "?query=" + Uri.EscapeUriString(UserAppsQuery), UriKind.Relative);
        }

        public async Task<IList<IAppIconsInfo>> RequestIconsForAllApplications()
        {
            var url = BuildRelativeUrlWithFilterByAppKeys();
            // The using block disposes the response once the body has been read and turned into
            // results.
            using (var response = await _httpClientLazy.Value.GetAsync(url, HttpCompletionOption.ResponseContentRead, _ => { }, CancellationToken.None))
            {
                var jsonString = await response.ReadContentAsStringAsync();
                var applicationFromServer = _jsonSerializer.Deserialize<UserApplicationIconsResponse>(jsonString);

                var result = new List<IAppIconsInfo>();
                // Entries whose application is null are skipped. If data, userDataFiltered or
                // userApps is missing from the JSON, this chain throws NullReferenceException.
                var userAppsWithApplications = applicationFromServer.Data.UserDataFiltered.UserApps.Where(app => app.Application != null);

                foreach (UserApp userApp in userAppsWithApplications)
                {
                    result.Add(AppIconsInfo.CreateFrom(userApp.Application));
                }
                return result;
            }
        }

        /// <summary>
        /// Read-only snapshot of one application's icons, with byte arrays decoded from the
        /// response's base64 strings.
        /// </summary>
        private class AppIconsInfo : IAppIconsInfo
        {
            public string AppKey { get; }
            public byte[] Icon24 { get; }
            public byte[] Icon32 { get; }
            public byte[] Icon64 { get; }
            public DateTimeOffset LastUpdated { get; }

            public AppIconsInfo(string appKey, byte[] icon24, byte[] icon32, byte[] icon64, DateTimeOffset lastUpdated)
            {
                this.AppKey = appKey;
                this.Icon24 = icon24;
                this.Icon32 = icon32;
                this.Icon64 = icon64;
                this.LastUpdated = lastUpdated;
            }

            public static AppIconsInfo CreateFrom(Application application)
            {
                return new AppIconsInfo(application.ApplicationKey, FromBase64(application.Icon24Base64),
                    FromBase64(application.Icon32Base64), FromBase64(application.Icon64Base64),
                    application.LastUpdated);
            }

            /// <summary>
            /// A missing icon stays null, while a malformed base64 string throws FormatException
            /// and ends the whole request.
            /// </summary>
            private static byte[] FromBase64(string base64String)
            {
                return base64String == null ? null : Convert.FromBase64String(base64String);
            }
        }

        /// <summary>
        /// Top level of the GraphQL response; the DTOs below follow its nesting one level each.
        /// </summary>
        public class UserApplicationIconsResponse
        {
            [JsonProperty("data")]
            public Data Data { get; set; }
        }

        public class Data
        {
            [JsonProperty("userDataFiltered")]
            public UserDataFiltered UserDataFiltered { get; set; }
        }

        public class UserDataFiltered
        {
            [JsonProperty("userApps")]
            public List<UserApp> UserApps { get; set; }
        }

        public class UserApp
        {
            [JsonProperty("application")]
            public Application Application { get; set; }
        }

        public class Application
        {
            [JsonProperty("applicationKey")]
            public string ApplicationKey { get; set; }

            [JsonProperty("icon24Base64")]
            public string Icon24Base64 { get; set; }

            [JsonProperty("icon32Base64")]
            public string Icon32Base64 { get; set; }

            [JsonProperty("icon64Base64")]
            public string Icon64Base64 { get; set; }

            /// <summary>
            /// The server sends the time as Unix epoch milliseconds, which this converter turns
            /// into a DateTimeOffset.
            /// </summary>
            [JsonProperty("lastUpdated")]
            [JsonConverter(typeof(UnixMillisecondsDateTimeConverter))]
            public DateTimeOffset LastUpdated { get; set; }

        }
    }
}
