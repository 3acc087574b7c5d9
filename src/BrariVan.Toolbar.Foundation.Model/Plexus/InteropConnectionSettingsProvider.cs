/*
 * Collects the connection addresses that the interop broker publishes as files: a websocket URI, a
 * named-pipe name and, when the feature is on, a secure websocket URI. InitializeAsync records the
 * toolbar instance id, deletes each address file and then polls with backoff until the file
 * reappears. Each value completes its own TaskCompletionSource. Callers either read the
 * synchronous properties, which are null or Empty until then, or await the Task properties. A
 * failed read completes its source with null instead of faulting it. The secure websocket read
 * first waits for BrokerLaunched and then gives up after 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Threading;
using Plexus;
using Polly;
using Polly.Retry;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    internal sealed class InteropConnectionSettingsProvider : IInteropConnectionSettingsProvider, IInteropConnectionSettingsInitializer
    {
        private static readonly ILog Log = LogManager.GetLogger<InteropConnectionSettingsProvider>();

        private readonly IInteropBrokerDirectoryProvider _dirProvider;
        private readonly IFileSystem _fileSystem;
        private readonly IPlexusBrokerFeaturesProvider _plexusFeaturesProvider;
        private readonly IAutopushAnalyticServiceClient _analyticServiceClient;

        /// <summary>
        /// Each source completes once, and later TrySetResult calls leave the first value in place.
        /// </summary>
        private readonly TaskCompletionSource<string> _pipeServerInitialization = new TaskCompletionSource<string>();
        private readonly TaskCompletionSource<Uri> _webSocketServerInitialization = new TaskCompletionSource<Uri>();
        private readonly TaskCompletionSource<Uri> _webSocketSecureServerInitialization = new TaskCompletionSource<Uri>();
        private readonly TaskCompletionSource<UniqueId> _toolbarIdInitialization = new TaskCompletionSource<UniqueId>();
        private readonly TaskCompletionSource _brokerLaunchCompletion = new TaskCompletionSource();

        public InteropConnectionSettingsProvider(IInteropBrokerDirectoryProvider dirProvider, IFileSystem fileSystem, IPlexusBrokerFeaturesProvider plexusFeaturesProvider,
                                                 IAutopushAnalyticServiceClient analyticServiceClient)
        {
            _dirProvider = dirProvider;
            _fileSystem = fileSystem;
            _plexusFeaturesProvider = plexusFeaturesProvider;
            _analyticServiceClient = analyticServiceClient;
        }

        public async Task InitializeAsync(UniqueId toolbarInstanceId, CancellationToken cancellationToken)
        {
            Log.Info("Initializing");
            // TrySetResult keeps the first id if initialization runs again.
            _toolbarIdInitialization.TrySetResult(toolbarInstanceId);

            var sw = new Stopwatch();
            sw.Start();

            var tasks = new List<Task>
            {
                ReadWebSocketTransportServerAddressAsync(cancellationToken),
                ReadNamedPipeTransportServerAddressAsync(cancellationToken),
            };

            if (_plexusFeaturesProvider.UseWSS())
            {
                tasks.Add(ReadWebSocketSecureTransportServerAddressAsync(cancellationToken));
            }
            else
            {
                // With WSS off, the secure address completes at once as null, so awaiting
                // WebSocketSecureServerAddressTask never hangs.
                _webSocketSecureServerInitialization.SetResult(null);
            }

            // Each read method catches its own exceptions, cancellation included, and completes
            // its source with null, so this await ends normally once every address is known or has
            // failed.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            sw.Stop();
            Log.InfoFormat("Initialized in {0} ms", sw.ElapsedMilliseconds);
        }

        public void BrokerLaunched()
        {
            // Unblocks the secure websocket read, which waits for this before it starts polling
            // its address file.
            _brokerLaunchCompletion.Complete();
        }

        /// <summary>
        /// Retries for as long as the read returns null, with no limit until the token is
        /// cancelled. The delay is 2^(min(retry,100)/10) × 100 ms using integer division: retries
        /// 1–9 wait 100 ms, 10–19 wait 200 ms, 20–29 wait 400 ms, and from retry 100 on each wait
        /// is 102,400 ms.
        /// </summary>
        private static readonly AsyncRetryPolicy<string> RetryPolicy = Policy.HandleResult<string>(result => result == null)
            .WaitAndRetryForeverAsync((retry, context) => TimeSpan.FromMilliseconds(Math.Pow(2, Math.Min(retry, 100) / 10) * 100));

        /// <summary>
        /// These properties return null both before completion and after a failed read, so they
        /// cannot tell "not yet" apart from "failed"; the Task properties can.
        /// </summary>
        public Uri WebSocketServerAddress => _webSocketServerInitialization.Task.IsCompleted ? _webSocketServerInitialization.Task.Result : null;

        public Uri WebSocketSecureServerAddress => _webSocketSecureServerInitialization.Task.IsCompleted ? _webSocketSecureServerInitialization.Task.Result : null;

        public string PipeServerAddress => _pipeServerInitialization.Task.IsCompleted ? _pipeServerInitialization.Task.Result : null;

        /// <summary>
        /// Returns UniqueId.Empty until InitializeAsync has run.
        /// </summary>
        public UniqueId ToolbarPlexusInstanceId => _toolbarIdInitialization.Task.IsCompleted ? _toolbarIdInitialization.Task.Result : UniqueId.Empty;

        public Task<Uri> WebSocketServerAddressTask => _webSocketServerInitialization.Task;

        public Task<Uri> WebSocketSecureServerAddressTask => _webSocketSecureServerInitialization.Task;

        public Task<string> PipeServerAddressTask => _pipeServerInitialization.Task;

        private async Task<Uri> ReadWebSocketTransportServerAddressAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Deleting first stops an address file left by an earlier broker run from being
                // taken as the current address.
                _fileSystem.DeleteFileSafe(_dirProvider.WebSocketServerAddressFile);
                // Content that is not an absolute URI throws here, and the catch then records
                // null.
                var address = new Uri(await WaitUntilFileCreatedThenReadAsync(_dirProvider.WebSocketServerAddressFile, cancellationToken).ConfigureAwait(false), UriKind.Absolute);
                Log.InfoFormat("Plexus interop websocket server initialized: {0}", address);
                _webSocketServerInitialization.TrySetResult(address);
            }
            catch (Exception e)
            {
                Log.Error("Plexus interop websocket server initialization failed", e);
                _webSocketServerInitialization.TrySetResult(null);
            }
            // Both branches have already completed the source, so this await returns at once.
            return await _webSocketServerInitialization.Task.ConfigureAwait(false);
        }

        private static readonly TimeSpan WebSocketSecureServerInitializationTimeout = TimeSpan.FromSeconds(20);

        private async Task<Uri> ReadWebSocketSecureTransportServerAddressAsync(CancellationToken cancellationToken)
        {
            try
            {
                _fileSystem.DeleteFileSafe(_dirProvider.WebSocketSecureServerAddressFile);
                // Task.WhenAny does not throw, so the next line turns a cancellation that ended
                // the wait into an exception.
                await Task.WhenAny(_brokerLaunchCompletion.Task, Task.Delay(Timeout.Infinite, cancellationToken)).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                // The 20-second limit starts only after the broker has launched, not when
                // InitializeAsync started.
                var address = new Uri(await WaitUntilFileCreatedThenReadAsync(_dirProvider.WebSocketSecureServerAddressFile, cancellationToken)
                                          .TimeoutAfter(WebSocketSecureServerInitializationTimeout, cancellationToken)
                                          .ConfigureAwait(false), UriKind.Absolute);
                Log.InfoFormat("Plexus interop websocketsecure server initialized: {0}", address);
                _webSocketSecureServerInitialization.TrySetResult(address);
            }
            catch (Exception e)
            {
                // This failure is logged only as a warning and is also reported as a
                // feature-failure event, unlike the failures of the other two transports.
                Log.Warn("Plexus interop websocketsecure server initialization failed", e);
                _webSocketSecureServerInitialization.TrySetResult(null);
                _analyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(FeatureCategories.BrokerOperation, "Wss Initialization", CoreObjects.BrokerOS, e.GetType().Name));
            }
            return await _webSocketSecureServerInitialization.Task.ConfigureAwait(false);
        }

        private async Task<string> ReadNamedPipeTransportServerAddressAsync(CancellationToken cancellationToken)
        {
            try
            {
                _fileSystem.DeleteFileSafe(_dirProvider.NamedPipeServerAddressFile);
                // The pipe address is used as raw text with no parsing, unlike the websocket
                // paths, which must parse as absolute URIs.
                var address = await WaitUntilFileCreatedThenReadAsync(_dirProvider.NamedPipeServerAddressFile, cancellationToken).ConfigureAwait(false);
                Log.InfoFormat("Plexus interop pipe server initialized: {0}", address);
                _pipeServerInitialization.TrySetResult(address);
            }
            catch (Exception e)
            {
                Log.Error("Plexus interop pipe server initialization failed", e);
                _pipeServerInitialization.TrySetResult(null);
            }
            return await _pipeServerInitialization.Task.ConfigureAwait(false);
        }

        private static async Task<string> WaitUntilFileCreatedThenReadAsync(string path, CancellationToken cancellationToken)
        {
            // Each attempt reads synchronously; a null result means the file is absent or
            // unreadable, and the policy waits and tries again.
            return await RetryPolicy.ExecuteAsync(ct => Task.FromResult(ReadAllText(path)), cancellationToken);
        }

        private static string ReadAllText(string path)
        {
            try
            {
                // The file can disappear between the existence check and the read; the catch
                // handles that case as "not created yet".
                return File.Exists(path)
                    ? File.ReadAllText(path)
                    : null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // I/O and access errors count as "not yet available" and keep the retry going,
                // while any other exception propagates and ends the wait.
                return null;
            }
        }
    }
}
