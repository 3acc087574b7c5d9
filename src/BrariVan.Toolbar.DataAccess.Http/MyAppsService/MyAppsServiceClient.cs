/*
 * Client for the current user's app list: it fetches the list, either by a POST carrying app
 * settings or by a conditional GET, and adds or removes single apps. Every public method first
 * requires SAML authentication and throws AuthenticationException otherwise. Both fetch paths go
 * through HandleMyAppsRequest. It retries the request, returns null on 304 Not Modified, reads and
 * deserializes the body, notifies the pending-actions listener when flagged, writes the raw body
 * to the disk cache, and returns the DTO with Last-Modified and ETag for the next conditional GET.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.UserActionsService;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;

using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [ManualRegistration]
    internal class MyAppsServiceClient : IMyAppsServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<MyAppsServiceClient>();
        private static readonly Uri AppsUri = new Uri("/tbws/api/user/current/TOOLBAR_WIN/apps", UriKind.Relative);

        private readonly IPendingActionsListener _pendingActionsListener;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly IMyAppsDiskCache _myAppsDiskCache;
        private readonly IToolbarContext _toolbarContext;

        public MyAppsServiceClient(IHttpClientFactory httpClientFactory, IJsonSerializer jsonSerializer, IPendingActionsListener pendingActionsListener,
            IMyAppsDiskCache myAppsDiskCache, IToolbarContext toolbarContext)
        {
            _jsonSerializer = jsonSerializer;
            _pendingActionsListener = pendingActionsListener;
            _myAppsDiskCache = myAppsDiskCache;
            _toolbarContext = toolbarContext;
            // Created lazily on first use with keep-alive off, a 40-second timeout and the
            // facade's own retry option disabled; retries come from the Polly policies below.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.DisableRetry));
        }

        public async Task<IAppsDto> UpdateAndGetApps(IAppSettingsDto[] appSettings, TimeSpan contentReadTimeout)
        {
            AssertAuthenticatedWithSaml("UpdateAndGetApps");

            // Serialized once outside the retry, so every attempt posts the same content.
            var content = await _jsonSerializer.SerializeAsync(appSettings);
            // Wrapped in a delegate so HandleMyAppsRequest's retry policy can issue the request
            // again on each attempt.
            Func<Task<IGetResponse>> myAppsRequest = async () => await _httpClient.Value.PostJsonAsync(AppsUri, content);

            return await HandleMyAppsRequest(myAppsRequest, contentReadTimeout).ConfigureAwait(false);
        }

        public async Task<IAppsDto> GetAppsIfModified(DateTimeOffset? ifModifiedSinceDate, string entityTag, TimeSpan contentReadTimeout)
        {
            AssertAuthenticatedWithSaml("GetAppsIfModified");

            // ResponseHeadersRead lets the status be checked before the body is read; the body is
            // read later under contentReadTimeout.
            Func<Task<IGetResponse>> myAppsRequest = () => _httpClient.Value.GetAsync(AppsUri,
                HttpCompletionOption.ResponseHeadersRead,
                headers =>
                {
                    // Assigning null leaves the If-Modified-Since header unset.
                    headers.IfModifiedSince = ifModifiedSinceDate;
                    if (entityTag != null)
                    {
                        // The tag is sent only when the caller holds one from an earlier response.
                        headers.Add("If-None-Match", entityTag);
                    }
                },
                CancellationToken.None
            );

            return await HandleMyAppsRequest(myAppsRequest, contentReadTimeout).ConfigureAwait(false);
        }

        public async Task AddToMyApps(string key)
        {
            AssertAuthenticatedWithSaml("AddToMyApps");

            Log.InfoFormat("Adding app {0} to the current user app list", key);
            await AddOrRemoveFromMyApps(key, add: true);
        }

        public async Task RemoveFromMyApps(string key)
        {
            AssertAuthenticatedWithSaml("RemoveFromMyApps");

            Log.InfoFormat("Removing app {0} from the current user app list", key);
            await AddOrRemoveFromMyApps(key, add: false);
        }

        private async Task AddOrRemoveFromMyApps(string key, bool add)
        {
            // The key becomes the final path segment of the request URI.
            var uri = new Uri("/tbws/api/user/current/myapp/" + key, UriKind.Relative);
            await Policy.Handle<Exception>().RetryAndLogAsync(Log)
                .ExecuteAsync(async () =>
                {
                    // Add sends a PUT with no body and remove sends a DELETE; the cast gives both
                    // branches the common IResponse type.
                    IResponse response = add ? (IResponse)await _httpClient.Value.PutAsync(uri, null) : await _httpClient.Value.DeleteAsync(uri);
                    // A non-success status throws inside the lambda, so the policy retries it like
                    // any other exception.
                    response.EnsureSuccessStatusCode();
                });
        }

        private async Task<IAppsDto> HandleMyAppsRequest(Func<Task<IGetResponse>> myAppsRequest, TimeSpan contentReadTimeout)
        {
            // Captured outside the lambda; after the policy it holds the response of the last
            // attempt.
            IGetResponse responseMessage = null;
            var notModified = false;
            // ExecuteAndCaptureAsync does not throw; the outcome of the final attempt is stored in
            // result.
            var result = await Policy.Handle<Exception>().RetryAndLogAsync(Log)
                .ExecuteAndCaptureAsync(async () =>
                {
                    responseMessage = await myAppsRequest();
                    if (responseMessage.StatusCode == HttpStatusCode.NotModified)
                    {
                        // Returning before EnsureSuccessStatusCode keeps a 304 from being treated
                        // as a failure and retried.
                        notModified = true;
                        return;
                    }

                    responseMessage.EnsureSuccessStatusCode();
                });

            // Checked before FinalException; a null result tells the caller that its current list
            // is unchanged.
            if (notModified)
            {
                return null;
            }
            if (result.FinalException != null)
            {
                throw result.FinalException;
            }

            // The body is read after the retry loop, so a read failure or timeout here is not
            // retried.
            var stringContent = await responseMessage.ReadContentAsStringAsync(contentReadTimeout);
            var myAppsResponseDto = await _jsonSerializer.DeserializeAsync<MyAppsResponseDto>(stringContent);
            // Deserialization happens before the cache write, so a body that fails to parse never
            // reaches disk.
            CheckPendingActions(myAppsResponseDto);

            _myAppsDiskCache.UpdateMyAppsCache(stringContent);

            // Last-Modified and the ETag are returned so the caller can pass them back to
            // GetAppsIfModified.
            var dateTimeOffset = responseMessage.ContentHeaders.LastModified;
            var eTag = responseMessage.GetETag();
            return new AppsDto(myAppsResponseDto.AppDetails, myAppsResponseDto.Workspaces, dateTimeOffset, eTag, myAppsResponseDto.ConnectedLocationName, myAppsResponseDto.Attributes);
        }

        private void CheckPendingActions(MyAppsResponseDto myAppsResponse)
        {
            if (myAppsResponse.HasPendingActions)
            {
                // The listener's task goes to TaskHelper.IgnoreAwait rather than being awaited, so
                // the apps result does not wait on it.
                TaskHelper.IgnoreAwait(_pendingActionsListener.HasPendingActions(), Log, "Cannot handle server user actions");
            }
        }

        /// <summary>
        /// methodName appears only in the log message.
        /// </summary>
        private void AssertAuthenticatedWithSaml(string methodName)
        {
            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                Log.Warn($"{methodName}: Toolbar not authenticated. Cannot call my apps service");
                throw new AuthenticationException("Toolbar not authenticated. Cannot call my apps service");
            }
        }
    }
}
