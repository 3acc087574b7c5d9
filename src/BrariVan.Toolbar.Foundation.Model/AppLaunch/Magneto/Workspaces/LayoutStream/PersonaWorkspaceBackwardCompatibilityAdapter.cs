/*
 * Tracks whether each persona workspace is running, unloaded or absent by matching windows in a
 * legacy desktop layout stream against the Magneto apps tied to each workspace, and brings a
 * workspace's windows to front on request. Initialize must run first: it stores the channel used
 * to activate windows and subscribes to the layout stream, whose handler pushes a fresh status per
 * workspace key on each layout unit. Statuses live in one replay subject per workspace key, shared
 * under one lock between callers and the layout handler. Status queries and bring-to-front read
 * the latest replayed status, which starts as NotFound until a layout unit reports otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// Serves status queries and bring-to-front from cached per-workspace status subjects and keeps
    /// those subjects current from the desktop layout stream.
    /// </summary>
    [ManualRegistration]
    internal class PersonaWorkspaceBackwardCompatibilityAdapter :
        IPersonaWorkspaceBackwardCompatibilityAdapter,
        IWorkspaceStatusProvider,
        IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<PersonaWorkspaceBackwardCompatibilityAdapter>();

        private readonly IAppsCache _appsCache;
        private readonly ILegacyLayoutStreamProvider _layoutStreamProvider;
        /// <summary>
        /// Holds the layout stream subscription made in Initialize so that Dispose can end it.
        /// </summary>
        private IDisposable _layoutSubscription;
        /// <summary>
        /// Stays null until Initialize runs, so BringToFrontWorkspace needs Initialize to have been
        /// called before it can activate any window.
        /// </summary>
        private IChannelOperationProvider<IWorkspaceService> _workspaceChannelProvider;

        /// <summary>
        /// One subject per workspace key, each buffering only its latest status, so a new
        /// subscriber gets the current state at once.
        /// </summary>
        private readonly Dictionary<UiKey, ReplaySubject<WorkspaceStatusResult>> _workspaceStatuses =
            new Dictionary<UiKey, ReplaySubject<WorkspaceStatusResult>>();
        /// <summary>
        /// Guards the dictionary, which is reached from callers' threads and from the layout
        /// handler on the default scheduler.
        /// </summary>
        private readonly object _workspaceStatusAccess = new object();

        public PersonaWorkspaceBackwardCompatibilityAdapter(
            IAppsCache appsCache
            , ILegacyLayoutStreamProvider layoutStreamProvider)
        {
            _appsCache = appsCache;
            _layoutStreamProvider = layoutStreamProvider;
        }

        public IObservable<WorkspaceStatusResult> GetWorkspaceStatusStream(UiKey workspaceId)
        {
            Log.Info(string.Format("{0} invoked for {1}", nameof(GetWorkspaceStatusStream), workspaceId));
            return GetWorkspaceStatusStreamCore(workspaceId);
        }

        private ReplaySubject<WorkspaceStatusResult> GetWorkspaceStatusStreamCore(UiKey workspaceId)
        {
            lock (_workspaceStatusAccess)
            {
                // Each subject built here is seeded with NotFound, so reading its first value
                // never waits for a layout unit.
                var neededStatus = new ReplaySubject<WorkspaceStatusResult>(1);
                neededStatus.OnNext(BuildNotFoundWorkspaceStatusResult(workspaceId));

                // The seeded subject is built on every call, even when the key already has an
                // entry; the lock is re-entrant, so the layout handler can call this while holding
                // it.
                return _workspaceStatuses.GetOrAdd(workspaceId, neededStatus);
            }
        }

		public Task<WorkspaceStatusResult> GetWorkspaceStatus(UiKey workspaceId)
		{
			Log.Info(string.Format("{0} invoked for {1}", nameof(GetWorkspaceStatus), workspaceId));
			// FirstAsync takes the replayed latest value, so the task completes with the status
			// known now rather than waiting for the next layout unit.
			return GetWorkspaceStatusStream(workspaceId).FirstAsync().ToTask();
		}

        public void BringToFrontWorkspace(UiKey workspaceId)
        {
			Log.Info(string.Format("{0} invoked for {1}", nameof(BringToFrontWorkspace), workspaceId));
			// FirstAsync ends after one value, so the callback runs once on the current status and
			// the subscription needs no disposal.
			GetWorkspaceStatusStream(workspaceId).FirstAsync().Subscribe(status =>
			{
				if (status.Status == WorkspaceStatus.Running)
				{
			        var wndToActivate = status.WorkspaceWindowStates
			            .Where(a => a.State != MagnetoWindowState.Unloaded)
			            .ToArray();

			        Log.Info(string.Format("Bringing running workspace: [{0}] to front, {1} windows will be activated.",
			            workspaceId, wndToActivate.Length));

                    // If several windows report Active, the last one in the list is the one kept.
                    UiKey? activeWindowId = null;
			        // Non-active windows are activated in list order and the active one is held
			        // back; for A Inactive, B Active, C Unloaded, A is activated, then B, and C
			        // was filtered out earlier.
			        foreach (var wnd in wndToActivate)
			        {
			            if (wnd.State != MagnetoWindowState.Active)
			            {
			                _workspaceChannelProvider.Do(s =>
			                {
			                    s.ActivateWindow(wnd.WindowId);
			                });
			            }
			            else
			            {
			                activeWindowId = wnd.WindowId;
			            }
			        }

			        // Activating the previously active window last leaves it on top of the others
			        // just activated.
			        if (activeWindowId.HasValue)
			        {
			            _workspaceChannelProvider.Do(s =>
			            {
			                s.ActivateWindow(activeWindowId.Value);
			            });
			        }
				}

				if (status.Status == WorkspaceStatus.Unloaded)
				{
			        // Windows are ordered by unload time, newest first, with a missing time
			        // counted as long.MaxValue; for times 100, 200 and none, the window with no
			        // time wins, and for 100 and 200 the window at 200 wins.
			        var windowToActivate = status.WorkspaceWindowStates
			            .OrderByDescending(e => e.UnloadedOn ?? long.MaxValue)
			            .FirstOrDefault();

			        if (windowToActivate != null)
			        {
	                    Log.Info(string.Format("Bringing unloaded workspace: [{0}] to front, {1} windows will be activated.",
			                workspaceId, windowToActivate.Title));
			            _workspaceChannelProvider.Do(s =>
			            {
			                s.ActivateWindow(windowToActivate.WindowId);
			            });
			        }
			        else
			        {
	                    Log.Info(string.Format("Bringing unloaded workspace: [{0}] to front, no window to activate is found.",
			                workspaceId));
			        }
		        }

                // NotFound carries an empty window list, so only a log entry is written.
                if (status.Status == WorkspaceStatus.NotFound)
                {
                    Log.Info(string.Format("Bringing not found workspace: [{0}] to front, nothing to do.",
                        workspaceId));
                }
			});
        }

        public void Initialize(IChannelOperationProvider<IWorkspaceService> workspaceChannelProvider)
        {
            _workspaceChannelProvider = workspaceChannelProvider;

            // ObserveOn moves the handler onto the default scheduler, so it runs apart from the
            // stream's producer and must take the lock.
            _layoutSubscription = _layoutStreamProvider.DesktopLayoutStream
                .ObserveOn(System.Reactive.Concurrency.Scheduler.Default)
                .Subscribe(
                    (DesktopLayoutStreamUnit unit) =>
                    {
                        lock (_workspaceStatusAccess)
                        {
                            // Groups Magneto apps with workspace details by workspace key; GroupBy
                            // yields distinct keys, so ToDictionary cannot hit a duplicate.
                            var appsByWorkspaceKeys = _appsCache.AllApps
                                .OfType<IMagnetoApp>()
                                .Where(app => app.MagnetoAppLaunchDetails.WorkspaceDetails != null)
                                .GroupBy(
                                    app => app.MagnetoAppLaunchDetails.WorkspaceDetails.Key,
                                    app => app)
                                .ToDictionary(
                                    group => group.Key,
                                    g => g.ToArray());

                            // Only workspace keys found in the apps cache get a new status;
                            // subjects for other keys keep their last value.
                            foreach (var workspaceToAppKeys in appsByWorkspaceKeys)
                            {
                                // Also creates the seeded subject for a workspace that nobody has
                                // asked about yet.
                                var neededStatus = GetWorkspaceStatusStreamCore(workspaceToAppKeys.Key);

                                // A window belongs to the workspace when any of its tabs has an
                                // area id that the unit maps to an app key of one of the
                                // workspace's apps, compared without regard to case.
                                var relevantWindows = unit.Workspaces
                                    .SelectMany(w => w.Windows)
                                    .Where(wnd => wnd.GetTabs()
                                            .Where(t => unit.AreaToAppKeyMapping.TryGetValue(t.AreaId.ToString(), out string appKey)
                                                        && workspaceToAppKeys.Value.Any(app => app.AppKey.Equals(appKey, StringComparison.InvariantCultureIgnoreCase)))
                                            .Any())
                                    .ToArray();

                                if (relevantWindows.Length == 0)
                                {
		                            Log.Info(string.Format("No windows are found in desktop layout for workspace: {0}", workspaceToAppKeys.Key));

                                    neededStatus.OnNext(BuildNotFoundWorkspaceStatusResult(workspaceToAppKeys.Key));
                                }
                                else if (relevantWindows.Any(wnd => !wnd.IsUnloaded)) // if at least one is loaded
                                {
		                            Log.Info(string.Format("Loaded windows are found in desktop layout for workspace: {0}", workspaceToAppKeys.Key));

                                    neededStatus.OnNext(new WorkspaceStatusResult
                                    {
                                        WorkspaceId = workspaceToAppKeys.Key,
                                        Status = WorkspaceStatus.Running,
                                        WorkspaceWindowStates = relevantWindows.Select(wnd => new WorkspaceWindowDescriptionDto
                                        {
                                            WindowId = wnd.WindowId,
                                            State = wnd.IsUnloaded ? MagnetoWindowState.Unloaded :
                                                wnd.IsActive ? MagnetoWindowState.Active : MagnetoWindowState.Inactive,
                                            Title = wnd.Title,
                                            UnloadedOn = wnd.UnloadedOnEpochTimestamp
                                        }).ToArray()
                                    });
                                }
                                else
                                {
		                            Log.Info(string.Format("All windows are unloaded in desktop layout for workspace: {0}", workspaceToAppKeys.Key));

                                    neededStatus.OnNext(new WorkspaceStatusResult
                                    {
                                        WorkspaceId = workspaceToAppKeys.Key,
                                        Status = WorkspaceStatus.Unloaded,
                                        WorkspaceWindowStates = relevantWindows.Select(wnd => new WorkspaceWindowDescriptionDto
                                        {
                                            WindowId = wnd.WindowId,
                                            State = wnd.IsUnloaded ? MagnetoWindowState.Unloaded :
                                                wnd.IsActive ? MagnetoWindowState.Active : MagnetoWindowState.Inactive,
                                            Title = wnd.Title,
                                            UnloadedOn = wnd.UnloadedOnEpochTimestamp
                                        }).ToArray()
                                    });
                                }
                            }
                        }
                    });
        }

	    /// <summary>
	    /// Uses an empty array instead of null so that callers can enumerate WorkspaceWindowStates
	    /// without a check.
	    /// </summary>
	    private static WorkspaceStatusResult BuildNotFoundWorkspaceStatusResult(UiKey subscribedWorkspaceKey)
	    {
	        return new WorkspaceStatusResult
	        {
	            Status = WorkspaceStatus.NotFound,
	            WorkspaceId = subscribedWorkspaceKey,
	            WorkspaceWindowStates = new WorkspaceWindowDescriptionDto[0]
	        };
	    }

        public void Dispose()
        {
            // Only the layout subscription is released; the status subjects are left as they are.
            _layoutSubscription?.Dispose();
        }
    }
}
