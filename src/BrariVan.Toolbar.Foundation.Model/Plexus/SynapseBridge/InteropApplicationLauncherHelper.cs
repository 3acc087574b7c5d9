/*
 * Supports waiting on and identifying an application after a launch request. The first helper
 * builds a cancellation source that fires when the launched running application closes, when three
 * minutes pass, or at once if the instance cannot be found. This keeps waits for the app's
 * connection from running forever. The other two read the Plexus app instance id from the launch
 * environment variables. One throws and the other returns null when the id is missing or
 * unparsable.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
    using BrariVan.Toolbar.Applications.Contracts;
    using BrariVan.Toolbar.Foundation.Model.RunningApplication;
    using BrariVan.Toolbar.Synapse.Client;

    using global::Plexus;

    internal static class InteropApplicationLauncherHelper
    {
        /// <summary>
        /// Upper bound on waiting for a launched app's connection, applied to each source through
        /// CancelAfter.
        /// </summary>
        private static readonly TimeSpan InteropConnectionInitializationTimeout = TimeSpan.FromMinutes(3);

        public static CancellationTokenSource GetApplicationClosedCancellationSource(
            this IRunningApplicationRepository runningApplicationRepository,
            string appKey,
            string appInstanceId)
        {
            var cancellation = new CancellationTokenSource();
            cancellation.CancelAfter(InteropConnectionInitializationTimeout);

            IRunningApplication runningApp;
            // With no matching running instance, the source is returned already cancelled, so any
            // wait on its token ends at once.
            if (!runningApplicationRepository.TryGetRunningApplication(appKey, appInstanceId, out runningApp))
            {
                // that's unlikely to happen, but just in case
                cancellation.Cancel();
                return cancellation;
            }

            // Declared as null first so the lambda below can refer to itself when it unsubscribes.
            Action<IRunningApplication, ApplicationClosedEventArgs> closedHandler = null;
            // The handler is removed on the first close or once the token is cancelled, so the
            // repository keeps no reference to this source after either.
            closedHandler = (app, args) =>
            {
                runningApp.ApplicationClosed -= closedHandler;
                try
                {
                    // The catch below covers the case where the caller has disposed the source
                    // before the application closes.
                    cancellation.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // the caller has already released the source
                }
            };

            runningApp.ApplicationClosed += closedHandler;
            // Detaches the handler when cancellation comes from the timeout or the caller, not
            // only from a close.
            cancellation.Token.Register(() => runningApp.ApplicationClosed -= closedHandler);

            return cancellation;
        }

        public static UniqueId GetPlexusAppInstanceId(IDictionary<string,string> launchEnvironmentVariables)
        {
            string plexusInstanceIdString;
            // The key is written into the launch environment by the launch code; this variant
            // throws when it is absent, for callers that require the id.
            if (!launchEnvironmentVariables.TryGetValue("PLEXUS_APP_INSTANCE_ID", out plexusInstanceIdString))
            {
                throw new InvalidOperationException(
                    "PLEXUS_APP_INSTANCE_ID was not added to launched app instance environment variables");
            }

            return UniqueId.FromString(plexusInstanceIdString);
        }

        public static UniqueId? GetPlexusAppInstanceIdSafe(IDictionary<string,string> launchEnvironmentVariables)
        {
            string plexusInstanceIdString;
            if (!launchEnvironmentVariables.TryGetValue("PLEXUS_APP_INSTANCE_ID", out plexusInstanceIdString))
            {
                return null;
            }

            // Any failure from UniqueId.FromString becomes null, so a caller cannot tell a missing
            // key from a malformed value.
            try
            {
                return UniqueId.FromString(plexusInstanceIdString);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
