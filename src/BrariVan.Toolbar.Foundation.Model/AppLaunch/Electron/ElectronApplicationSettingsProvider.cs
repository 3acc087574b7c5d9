/*
 * Hands out remote-debugging ports round-robin from 20500 to 20699, skipping any that is the local
 * port of an active TCP connection. The counter is shared by all calls and advanced with
 * Interlocked, so concurrent callers receive different ports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    [ManualRegistration]
    public class ElectronApplicationSettingsProvider : IElectronApplicationSettingsProvider
    {
        private const int RemoteDebugRangeStartPort = 20500;
        private const int RemoteDebugRangeEndPort = 20700;

        private static readonly ILog Log = LogManager.GetLogger<ElectronApplicationSettingsProvider>();

        /// <summary>
        /// Starts one below the range so the first increment yields 20500.
        /// </summary>
        private int nextAvailablePort = RemoteDebugRangeStartPort - 1;

        public int? GetAutomationPort()
        {
            // The busy set is a snapshot, so a port taken after it is read can still be returned.
            var busyPorts = GetBusyPorts();
            var retried = false;

            while (nextAvailablePort < RemoteDebugRangeEndPort)
            {
                var next = Interlocked.Increment(ref nextAvailablePort);

                if (next < RemoteDebugRangeEndPort && !busyPorts.Contains(next))
                {
                    return next;
                }

                // Reaching 20700 resets the counter to 20499 unless another caller moved it
                // meanwhile, refreshes the busy set and scans once more. A second wrap ends with
                // null.
                if (next >= RemoteDebugRangeEndPort)
                {
                    Interlocked.CompareExchange(ref nextAvailablePort, RemoteDebugRangeStartPort - 1, next);
                    if (retried)
                    {
                        break;
                    }

                    retried = true;
                    busyPorts = GetBusyPorts();
                }
            }

            Log.Warn("All available ports are busy");
            return null;
        }

        private static HashSet<int> GetBusyPorts()
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Select(information => information.LocalEndPoint.Port)
                .Where(port => port >= RemoteDebugRangeStartPort && port < RemoteDebugRangeEndPort)
                .ToHashSet();
        }
    }
}
