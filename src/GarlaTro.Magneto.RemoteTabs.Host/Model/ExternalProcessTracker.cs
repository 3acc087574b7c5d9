/*
 * Tracks which external process hosts each remote view, and raises ProcessExited with the keys of
 * a process's views when that process ends. Two dictionaries, guarded by one lock, map process IDs
 * to view lists and view keys back to process IDs. StartTracking adds a view, and subscribes to
 * the process's Exited event only for the first view of that process. StopTracking removes just
 * the view. Exit handling removes the whole process entry and reports every view still listed.
 */
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common.Logging;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class ExternalProcessTracker : IExternalProcessTracker
    {
        public void StartTracking(UiKey remoteViewId, int processId)
        {
            Log.InfoFormat("Start tracking remote view {0} with process {1}", remoteViewId, processId);
            // A process ID of 0 is logged but not tracked.
            if (processId == 0)
            {
                return;
            }

            // True only for the first view of a process. For example, with two views in process
            // 42, the first call subscribes and the second only joins the list.
            if (AddProcessToMaps(processId, remoteViewId))
            {
                Process process;
                try
                {
                    process = Process.GetProcessById(processId);
                }
                catch (ArgumentException)
                {
                    // The process is already gone, so its views are reported as exited at once.
                    ProcessExited(RemoveProcessFromMaps(processId).ToArray());
                    return;
                }
                process.EnableRaisingEvents = true;
                process.Exited += RemoteProcessOnExited;
                // Checking HasExited after subscribing covers a process that ended before the
                // handler was attached.
                if (process.HasExited)
                {
                    RemoteProcessOnExited(process, EventArgs.Empty);
                }
            }
        }

        public void StopTracking(UiKey remoteViewId)
        {
            Log.InfoFormat("Stop tracking remote view {0}", remoteViewId);
            RemoveViewFromMaps(remoteViewId);
        }

        private void RemoteProcessOnExited(object sender, EventArgs eventArgs)
        {
            var process = ((Process) sender);
            process.Exited -= RemoteProcessOnExited;

            int processId = process.Id;

            Log.InfoFormat("Process {0} has exited with code {1}", processId, process.ExitCode);

            // The views are taken out of the maps under the lock, and the event is raised
            // afterwards, outside it.
            IEnumerable<UiKey> viewIds = RemoveProcessFromMaps(processId);
            ProcessExited(viewIds.ToArray());
        }

        #region Map operations

        private bool AddProcessToMaps(int processId, UiKey remoteViewId)
        {
            bool processFound;

            lock (_mapLock)
            {
                List<UiKey> viewIds;
                processFound = _processToRemoteViewIdsMap.TryGetValue(processId, out viewIds);

                if (processFound)
                {
                    viewIds.Add(remoteViewId);
                }
                else
                {
                    viewIds = new[] {remoteViewId}.ToList();
                    _processToRemoteViewIdsMap[processId] = viewIds;
                }

                _viewIdToProcessIdMap[remoteViewId] = processId;
            }

            return !processFound;
        }

        /// <summary>
        /// The process entry and its Exited subscription stay even when its list becomes empty, so
        /// a later view in the same process is added without subscribing again.
        /// </summary>
        private void RemoveViewFromMaps(UiKey remoteViewId)
        {
            lock (_mapLock)
            {
                int processId;
                if (_viewIdToProcessIdMap.TryGetValue(remoteViewId, out processId))
                {
                    _viewIdToProcessIdMap.Remove(remoteViewId);

                    List<UiKey> viewIds;
                    if (_processToRemoteViewIdsMap.TryGetValue(processId, out viewIds))
                    {
                        viewIds.Remove(remoteViewId);
                    }
                }
            }
        }

        private IEnumerable<UiKey> RemoveProcessFromMaps(int processId)
        {
            lock (_mapLock)
            {
                List<UiKey> viewIds;
                if (_processToRemoteViewIdsMap.TryGetValue(processId, out viewIds))
                {
                    _processToRemoteViewIdsMap.Remove(processId);

                    foreach (var viewId in viewIds)
                    {
                        _viewIdToProcessIdMap.Remove(viewId);
                    }

                    // A copy of the list is returned; a process with no entry yields an empty
                    // array instead.
                    return viewIds.ToList();
                }
            }

            return new UiKey[0];
        }

        #endregion
        private static readonly ILog Log = LogManager.GetLogger<ExternalProcessTracker>();

        /// <summary>
        /// Starting with an empty handler lets the event be raised without a null check.
        /// </summary>
        public event Action<UiKey[]> ProcessExited = keys => { };
        readonly Dictionary<int, List<UiKey>> _processToRemoteViewIdsMap = new Dictionary<int, List<UiKey>>();
        readonly Dictionary<UiKey, int> _viewIdToProcessIdMap = new Dictionary<UiKey, int>();
        /// <summary>
        /// The lock is needed because Exited can be raised on a thread other than the one calling
        /// StartTracking or StopTracking.
        /// </summary>
        readonly object _mapLock = new object();
    }
}
