/*
 * Carries interop messages between brokers on different machines over HTTP, using URIs and a
 * broker id supplied by a context object. Sending is a single POST; receiving is a long poll that
 * repeats until a non-empty body arrives. Both requests carry the X-Broker-Id header. Both treat
 * 401, 403 and 302 as an expired login and may re-authenticate once. Two lazily created clients
 * separate the long-poll timeout from the shorter send timeout.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.SynapseMultiMachineService;
using BrariVan.Toolbar.Foundation.Synapse;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseMultiMachineService
{
    internal sealed class MultiMachineSynapseServiceClient : IMultiMachineSynapseServiceClient
    {
        /// <summary>
        /// Extra send attempts after an exception; at 0, the first exception is rethrown.
        /// </summary>
        private const int RetryCount = 0;
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineSynapseServiceClient>();

        private readonly Lazy<IHttpClientFacade> _httpPollClient;
        private readonly Lazy<IHttpClientFacade> _httpPostClient;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IMultiMachineSynapseServiceContext _multiMachineSynapseServiceContext;

        public MultiMachineSynapseServiceClient(IHttpClientFactory httpClientFactory, IMultiMachineSynapseServiceContext multiMachineSynapseServiceContext)
        {
            _httpClientFactory = httpClientFactory;
            _multiMachineSynapseServiceContext = multiMachineSynapseServiceContext;

            // Both clients read BaseUri on first use, not at construction. Auto-redirect is off so
            // that a 302 reaches the status checks below as a login challenge.
            _httpPollClient = new Lazy<IHttpClientFacade>(
                () =>
                _httpClientFactory.Create(
                    _multiMachineSynapseServiceContext.BaseUri,
                    RequestOption.EnableKeepAlive,
                    RequestOption.TimeoutIs2Min,
                    RequestOption.DisableRetry,
                    RequestOption.DisableAutoRedirect));

            _httpPostClient = new Lazy<IHttpClientFacade>(
                () =>
                _httpClientFactory.Create(
                    _multiMachineSynapseServiceContext.BaseUri,
                    RequestOption.EnableKeepAlive,
                    RequestOption.TimeoutIs20Sec,
                    RequestOption.DisableRetry,
                    RequestOption.DisableAutoRedirect));
        }

        /// <summary>
        /// Returns false only on 409, when no one is listening. Re-authentication repeats the post
        /// once without counting as an attempt; a further rejection after it throws.
        /// </summary>
        public async Task<bool> TrySendMessage(string currentBrokerId, string remoteBrokerId, byte[] data)
        {
            Log.TraceFormat("Sending multi-machine interop message");
            var attempt = 0;
            var reauthenticated = false;
            while (true)
            {
                try
                {
                    var response = await _httpPostClient.Value.PostAsync(
                        _multiMachineSynapseServiceContext.PostUriRelative,
                        headers =>
                        {
                            // The recipient header is sent only when a remote broker id is given.
                            if (!string.IsNullOrEmpty(remoteBrokerId))
                                headers.Add("X-Recipient-Broker-Id", remoteBrokerId);
                            headers.Add("X-Broker-Id", _multiMachineSynapseServiceContext.CurrentBrokerId.ToString());
                        },
                        data);
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Conflict:
                            Log.DebugFormat("Conflict status (409) means nobody listens to multi-machine messages");
                            return false;
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.Found:
                            Log.DebugFormat("Unauthorized. Trying to re-authenticate");
                            // The continue restarts the while loop and posts again.
                            if (!reauthenticated && _multiMachineSynapseServiceContext.TryReauthenticate())
                            {
                                reauthenticated = true;
                                Log.DebugFormat("Repeat after re-authentication");
                                continue;
                            }
                            // This break leaves only the switch; EnsureSuccessStatusCode then
                            // throws for 401, 403 or 302, and the catch below rethrows it.
                            break;
                    }
                    response.EnsureSuccessStatusCode();
                }
                catch
                {
                    // The increment happens in the comparison, so with RetryCount 0 the check
                    // fails on the first exception and it is rethrown.
                    if (attempt++ < RetryCount)
                        continue;
                    throw;
                }
                // Reached only after a success status, and it leaves the send loop.
                break;
            }
            Log.TraceFormat("Multi-machine interop message sent");
            return true;
        }

        /// <summary>
        /// Loops until non-empty content arrives; an empty body is an idle poll and polling
        /// restarts. Only TimeoutException is swallowed, and everything else, including
        /// cancellation, propagates. Re-authentication repeats the poll once; a further rejection
        /// before a successful poll throws.
        /// </summary>
        public async Task<byte[]> ReceiveMessage(CancellationToken cancellationToken)
        {
            Log.TraceFormat("Starting long polling for next multi-machine interop message");
            var reauthenticated = false;
            while (true)
            {
                try
                {
                    var reAuthenticate = false;
                    var bytes = default(byte[]);
                    // The Polly policy handles every exception type, so failed polls, including
                    // the exception from EnsureSuccessStatusCode, are retried under it. Only an
                    // exception it lets through reaches the catch below.
                    await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
                    {
                        var response = await _httpPollClient.Value.GetAsync(
                            _multiMachineSynapseServiceContext.PollUriRelative,
                            HttpCompletionOption.ResponseContentRead,
                            headers =>
                                headers.Add("X-Broker-Id", _multiMachineSynapseServiceContext.CurrentBrokerId.ToString()),
                            cancellationToken);
                        // When re-authentication succeeds, the delegate returns early and the
                        // outer loop issues a fresh poll. When it was already used or fails,
                        // EnsureSuccessStatusCode throws.
                        if (response.StatusCode == HttpStatusCode.Unauthorized ||
                            response.StatusCode == HttpStatusCode.Forbidden ||
                            response.StatusCode == HttpStatusCode.Found)
                            if (!reauthenticated && _multiMachineSynapseServiceContext.TryReauthenticate())
                            {
                                reauthenticated = true;
                                reAuthenticate = true;
                                return;
                            }

                        response.EnsureSuccessStatusCode();
                        // Resetting the flag after a successful response lets a later login expiry
                        // re-authenticate again.
                        reauthenticated = false;
                        bytes = await response.ReadAsByteArrayAsync();
                        Log.TraceFormat("Received {0} bytes from interop/poll", bytes.Length);
                    });
                    // Both a re-authentication and an idle poll with zero bytes start a new poll.
                    if (reAuthenticate || bytes.Length == 0)
                        continue;
                    return bytes;
                }
                catch (TimeoutException)
                {
                    // A timeout is expected during long polling, so the loop simply polls again.
                    Log.TraceFormat("Timeout Exception during requesting updates for multi-machine interop. Ignoring and continue long polling...");
                }
            }            
        }
    }
}
