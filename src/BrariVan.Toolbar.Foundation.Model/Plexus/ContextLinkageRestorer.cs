/*
 * Tracks which contexts running applications have joined, using a join-event stream from each
 * toolbar client, and restores those context links when a saved window layout is reopened.
 * Initialize starts the subscriptions in the background. Each join event is passed to the context
 * storage, then either matched against an expected restored context and dropped, or added to the
 * app's context set and pushed to the layout controller for the app's area. PrepareToRestoration
 * builds restore requests from the layout's tabs and asks the interop service to recreate the
 * contexts. It then rewrites the layout items to the new context ids and records which joins to
 * expect. Join events for an app that is still being restored wait on a shared task until that
 * bookkeeping is finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Shell.Contracts.Modularity;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using Generated.BrariVan;
using Generated.Interop;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using UniqueId = Plexus.UniqueId;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	/// <summary>
	///   Starts listening to stream of joined contexts of running applications and
	///   restores windowing layout with linkage to contexts when it requested.
	/// </summary>
	[ManualRegistration]
	internal class ContextLinkageRestorer : IContextLinkageRestorer, IToolbarApplicationService
	{
		private static readonly ILog Log = LogManager.GetLogger<ContextLinkageRestorer>();

		/// <summary>
		/// Current contexts for each app instance. Each set is immutable and is swapped as a whole,
		/// so a set handed to the layout controller is never changed afterwards. A restore fills it
		/// with the new ids, join events extend it, and clearing an area's binding removes it.
		/// </summary>
		private readonly ConcurrentDictionary<UniqueId, ImmutableHashSet<PlexusContextDto>> _appContexts =
			new ConcurrentDictionary<UniqueId, ImmutableHashSet<PlexusContextDto>>();

		private readonly IAppsCache _appsCache;

		private readonly IAppInstanceIdsMap _appInstanceIdsMap;

		private readonly IBridgeController _bridgeController;

		/// <summary>
		/// App instances in an ongoing restore, mapped to a task that completes when
		/// PrepareToRestoration finishes. Entries exist only while that call runs.
		/// </summary>
		private readonly ConcurrentDictionary<UniqueId, Task> _restoringApplications =
			new ConcurrentDictionary<UniqueId, Task>();

		/// <summary>
		/// App instance and context id pairs expected to arrive as join events after a restore.
		/// Each pair is consumed by the first matching event, and that event skips area populating.
		/// </summary>
		private readonly ConcurrentSet<Tuple<UniqueId, string>> _restoredContexts =
			new ConcurrentSet<Tuple<UniqueId, string>>();

		/// <summary>
		/// Resolved on first use, which is the first join event that populates an area.
		/// </summary>
		private readonly Lazy<IWindowsLayoutController> _windowsLayoutController;

		private readonly IToolbarContext _toolbarContext;

		private readonly IPlexusContextStorage _plexusContextStorage;

		public ContextLinkageRestorer(
			IAppsCache appsCache,
			IBridgeController bridgeController,
			Lazy<IWindowsLayoutController> windowsLayoutController,
			IToolbarContext toolbarContext,
			IAppInstanceIdsMap appInstanceIdsMap,
			IPlexusContextStorage plexusContextStorage)
		{
			_appsCache = appsCache;
			_bridgeController = bridgeController;
			_windowsLayoutController = windowsLayoutController;
			_toolbarContext = toolbarContext;
			_appInstanceIdsMap = appInstanceIdsMap;
			_plexusContextStorage = plexusContextStorage;
		}

		#region IToolbarApplicationService implementation

		/// <summary>
		/// Returns a completed task at once, before the interop connection exists. Callers cannot
		/// assume the subscription is active when this returns.
		/// </summary>
		public Task Initialize()
		{
			Log.Info("Starting subscription to AppJoinedContextStream");

			// We need to subscribe from thread that is not calling "Initialize",
			// because Initialize is called from DI container and will block all following Initialize
			// calls of external components.
			// Subscription from "plexus bridge callback" thread will cause deadlock, 
			// because ConsumeAppJoinedContextEventStream will block it.
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(
					async () =>
					{
						var interopConnection = await _bridgeController.GetInteropConnectionAsync().ConfigureAwait(false);

						Log.Info("Got interop connection. Starting subscription to AppJoinedContextStream");

						// Each toolbar client emitted by the repository is mapped to its own
						// stream consumer. Failures reaching this lambda are logged by the
						// IgnoreAwait wrapper instead of being thrown.
						await interopConnection.PlexusClientRepository
							.GetClientObservable<IToolbarClient>()
							.Select(ConsumeAppJoinedContextEventStream)
							.CombineTasks().ConfigureAwait(false);
					}),
				Log, "Exception during subscription to AppJoinedContextStream stream");

			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// Reads one client's join-event stream until it ends, handing each event to
		/// HandleAppJoinedContextEvent.
		/// </summary>
		private async Task ConsumeAppJoinedContextEventStream(IToolbarClient toolbarClient)
		{
			Log.Info($"Subscribing to AppJoinedContextStream on client {toolbarClient.ApplicationInstanceId}");

			var subscriptionToAppJoinedContextStream =
				toolbarClient.ContextLinkageService.AppJoinedContextStream(new Empty())
					.ResponseStream;

			try
			{
				// Only an InvalidOperationException raised while the toolbar is shutting down is
				// swallowed. Any other exception, or the same one outside shutdown, propagates out
				// of this method.
				await subscriptionToAppJoinedContextStream.ConsumeAsync(HandleAppJoinedContextEvent).ConfigureAwait(false);
			}
			catch (InvalidOperationException) when (_toolbarContext.IsShuttingDown)
			{
				// InvalidOperationException thrown from plexus bridge when shutting down
				Log.Info("Caught InvalidOperationException during shutting down. Ignoring it");
			}

			Log.Info($"Subscription to AppJoinedContextStream on client {toolbarClient.ApplicationInstanceId} is finished");
		}
		#endregion

		/// <summary>
		/// Changes the AreaToContextsMapping of the given layout items in place. Every failure is
		/// logged and stops the restore without throwing. An empty or failed request list returns
		/// before any restore state is registered, but area bindings cleared while building the
		/// list stay cleared.
		/// </summary>
		public async Task PrepareToRestoration(
			ICollection<WindowLayoutItem> windowLayoutItems,
			TimeSpan? timeout = null)
		{
			List<RestoringAppInstance> applicationList;
			try
			{
				applicationList = CreateRestoringAppsList(windowLayoutItems);
			}
			catch (Exception ex)
			{
				Log.Error("Caught exception during attempt to create list of RestoringAppInstance", ex);
				return;
			}

			if (!applicationList.Any())
			{
				Log.Info("There is no applications for contexts restore");
				return;
			}

			// One completion source is shared by all apps in this batch. It is registered before
			// the request is sent, so join events that arrive mid-call block until state is
			// updated.
			var waitingForContextRestore = new TaskCompletionSource();
			foreach (var restoringApplication in applicationList)
			{
				_restoringApplications[restoringApplication.AppInstanceId.AsPlexusUniqueId()] = waitingForContextRestore.Task;
			}

			try
			{
				Log.Info($"Restoring contexts for {applicationList.Count} apps:\n" +
					$"{string.Join("\n", applicationList.Select(FormatRestoredContexts))}");

				var requestEvent = new RestoreContextsLinkageRequest();
				requestEvent.Apps.Add(applicationList);

				RestoreContextsLinkageResponse response;
				try
				{
					var service = await _bridgeController.ActiveInteropConnection.PlexusClientRepository
						.GetClientAsync<IToolbarClient>().ConfigureAwait(false);

					response = await service.ContextLinkageService.RestoreContextsLinkage(requestEvent).AsTask()
						.TimeoutAfter(timeout ?? TimeSpan.FromSeconds(30)).ConfigureAwait(false);

					Log.Info($"{response.CreatedContextsMap.Count} contexts are restored. New created contexts are:\n" +
						$"{string.Join("\n", response.CreatedContextsMap.Select(pair => $"{new string(' ', 4)}{pair.Key} -> {pair.Value.Id}"))}");
				}
				catch (Exception ex)
				{
					Log.Error("Caught exception during attempt to request context linkage restore via plexus API", ex);
					return;
				}

				try
				{
					// Maps each old context id to the id of its recreated context. For example, if
					// "a" was recreated as context "b", an area listing "a" is rewritten to "b".
					// Ids that are not in the response stay unchanged.
					var newContextIdsMap = response.CreatedContextsMap.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Id);
					foreach (var windowLayoutItem in windowLayoutItems)
					{
						if (windowLayoutItem?.AreaToContextsMapping == null)
						{
							continue;
						}

						windowLayoutItem.AreaToContextsMapping = RemapAreaToContextIdsMapping(
							windowLayoutItem.AreaToContextsMapping, newContextIdsMap);
					}

					foreach (var restoringApplication in applicationList)
					{
						var appInstanceIdAsPlexus = restoringApplication.AppInstanceId.AsPlexusUniqueId();

						// Replaces the app's set with its restored contexts under their new ids.
						// Kind and ownership are kept from the saved data.
						_appContexts[appInstanceIdAsPlexus] = ImmutableHashSet.CreateRange(
							restoringApplication.Contexts.Select(
								oldContext => new PlexusContextDto(GetNewContextIdOrOld(newContextIdsMap, oldContext.Id), oldContext.Own, oldContext.Kind)));

						foreach (var oldContext in restoringApplication.Contexts)
						{
							// Records every join the interop side is expected to report for the
							// new ids. HandleAppJoinedContextEvent then treats those joins as
							// already reflected in the layout.
							_restoredContexts.Add(
								Tuple.Create(appInstanceIdAsPlexus, GetNewContextIdOrOld(newContextIdsMap, oldContext.Id)));
						}
					}
				}
				catch (Exception ex)
				{
					Log.Error("Caught exception during attempt update restored contexts ", ex);
				}
			}
			finally
			{
				// Runs on every path, including the early return after a failed request, so join
				// handlers waiting on this task are always released.
				waitingForContextRestore.Complete();

				// We don't need this mapping anymore after completion of joining contexts.
				// Erasing it this way because we want to do it as early as possible and 
				// there are no convenient handlers for other cleanup events.
				foreach (var restoringApplication in applicationList)
				{
					Task ouw;
					_restoringApplications.TryRemove(restoringApplication.AppInstanceId.AsPlexusUniqueId(), out ouw);
				}
			}
		}
		
		/// <summary>
		/// Builds a new dictionary with the same area keys. Each area's context array is remapped
		/// separately.
		/// </summary>
		private static Dictionary<string, PlexusContextDto[]> RemapAreaToContextIdsMapping(
			IDictionary<string, PlexusContextDto[]> originalAreaToContextIdsMapping,
			IDictionary<string, string> newContextIdsMap)
		{
			return originalAreaToContextIdsMapping.ToDictionary(
				kvp => kvp.Key, 
				kvp => RemapContexts(kvp.Value, newContextIdsMap));
		}

		private static PlexusContextDto[] RemapContexts(
			PlexusContextDto[] originalContexts,
			IDictionary<string, string> newContextIdsMap)
		{
			// A context with no new id keeps its old DTO and logs a warning, so the array length
			// is preserved.
			return originalContexts.Select(
				oldContext =>
				{
					string newContextId;
					if (newContextIdsMap.TryGetValue(oldContext.Id, out newContextId))
					{
						return new PlexusContextDto(newContextId, oldContext.Own, oldContext.Kind);
					}

					Log.Warn($"Haven't found new created context id for old {oldContext.Id} context id");
					return oldContext;
				}).ToArray();
		}

		/// <summary>
		/// Same lookup as RemapContexts but without logging. Used for the app-level set and the
		/// expected-join pairs.
		/// </summary>
		private static string GetNewContextIdOrOld(
			IDictionary<string, string> newContextIdsMap,
			string oldContextId)
		{
			string newContextId;
			return newContextIdsMap.TryGetValue(oldContextId, out newContextId) ? newContextId : oldContextId;
		}

		private string FormatRestoredContexts(RestoringAppInstance restoringApplication)
		{
			return $"{new string(' ', 4)}" +
				$"AppInstanceId: {restoringApplication.AppInstanceId.AsPlexusUniqueId()}; " +
				$"AppIds: {string.Join(",", restoringApplication.AppIds)}; " +
				$"ContextIds: {string.Join(",", restoringApplication.Contexts.Select(x => x.Id))}";
		}

		/// <summary>
		/// If the area is bound to an app instance, drops that instance's context set and its area
		/// binding. This runs before GetRestoringAppInstance requests an instance id for the same
		/// area.
		/// </summary>
		private void ClearAppInstanceBinding(UiKey areaDtoAreaId)
		{
			UniqueId appInstanceId;
			if (_appInstanceIdsMap.TryGetValue(areaDtoAreaId, out appInstanceId))
			{
				ImmutableHashSet<PlexusContextDto> ouw;
				_appContexts.TryRemove(appInstanceId, out ouw);

				_appInstanceIdsMap.ClearAppInstanceBinding(
					areaDtoAreaId: areaDtoAreaId,
					plexusAppInstanceId: appInstanceId);
			}
		}

		/// <summary>
		/// Each tab is handled on its own. An exception for one tab is logged and that tab is
		/// skipped. Layout items missing either mapping are skipped entirely. The area binding is
		/// cleared even for tabs that end up with no restore entry.
		/// </summary>
		private List<RestoringAppInstance> CreateRestoringAppsList(
			IEnumerable<WindowLayoutItem> windowLayoutItems)
		{
			var restoringApps = new List<RestoringAppInstance>();

			foreach (var windowLayoutItem in windowLayoutItems)
			{
				if (windowLayoutItem?.AreaToContextsMapping == null || windowLayoutItem.AreaToAppKeyMapping == null)
				{
					Log.Warn("Some of the fields of layout item is not initialized. Skipping");
					continue;
				}

				foreach (var windowTabDto in windowLayoutItem.Dto.GetTabs())
				{
					try
					{
						ClearAppInstanceBinding(windowTabDto.AreaId);

						var info = GetRestoringAppInstance(
							windowTabDto.AreaId,
							windowLayoutItem.AreaToAppKeyMapping,
							windowLayoutItem.AreaToContextsMapping);

						if (info != null)
						{
							restoringApps.Add(info);
						}
					}
					catch (Exception ex)
					{
						Log.Error(
							$"Caught exception during attempt to create {nameof(RestoringAppInstance)} for {windowTabDto.AreaId}",
							ex);
					}
				}
			}

			return restoringApps;
		}

		/// <summary>
		/// Returns null at the first missing piece. The checks are: app key for the area, app in
		/// cache, interop enabled, at least one interop id, a stored contexts entry, then a
		/// non-empty context list. Both maps are keyed by the area id's string form.
		/// </summary>
		private RestoringAppInstance GetRestoringAppInstance(
			UiKey areaId,
			IDictionary<string, string> appKeyMap,
			IDictionary<string, PlexusContextDto[]> contextsMap)
		{
			string appKey;
			if (!appKeyMap.TryGetValue(areaId.ToString(), out appKey))
			{
				Log.Info($"No application with {areaId} have been found in {nameof(WindowLayoutItem.AreaToAppKeyMapping)}. Skipping");
				return null;
			}

			var toolbarApp = _appsCache.GetAppOrNull(appKey);
			if (toolbarApp == null)
			{
				Log.Info($"Application with {appKey} appKey is not found in appCache. Skipping");
				return null;
			}

			if (!toolbarApp.InteropDetails.PlexusInteropEnabled)
			{
				Log.Info($"Plexus interop is disabled for application {appKey}. Skipping");
				return null;
			}

			var plexusIds = toolbarApp.InteropDetails.PlexusIds;
			if (!plexusIds.Any())
			{
				Log.Info($"Application {appKey} do not have any specified plexus ids. Skipping");
				return null;
			}
			BrariVan.Toolbar.Foundation.Workspaces.PlexusContextDto[] contextDtos;
			if (!contextsMap.TryGetValue(areaId.ToString(), out contextDtos))
			{
				Log.Info(
					$"Application {appKey} with {areaId} is not stored in AreaToContextIdsMapping. Skipping");
				return null;
			}

			if (!contextDtos.Any())
			{
				Log.Info(
					$"Application {appKey} with {areaId} do not have any context ids for restore in AreaToContextIdsMapping. Skipping");
				return null;
			}

			// An interop instance id is obtained only after every check has passed.
			var interopAppInstanceId = _appInstanceIdsMap.GetOrCreateInteropAppInstanceId(areaId);

			return new RestoringAppInstance
			{
				AppInstanceId = interopAppInstanceId.AsGlobalProto(),
				AppIds = { plexusIds },
				Contexts =
				{
					contextDtos.Select(x => x.AsProto())
				}
			};
		}

		private async Task HandleAppJoinedContextEvent(AppJoinedContextEvent appJoinedContextEvent)
		{
			var appInstanceId = appJoinedContextEvent.AppInstanceId.AsPlexusUniqueId();
			var joinedContext = appJoinedContextEvent.Context.AsDto();

			// Storage is updated for every event, before any restore wait or skip.
			_plexusContextStorage.HandleAppJoinedContext(appInstanceId, joinedContext);

			Task task;
			// Waiting here lets _restoredContexts and _appContexts reflect the finished restore
			// before the checks below. A missing or completed entry means no wait.
			if (_restoringApplications.TryGetValue(appInstanceId, out task) && !task.IsCompleted)
			{
				Log.Info(
					$"There is restoring context in process for {appInstanceId} application. " +
					$"Awaiting it's completion");

				await task.ConfigureAwait(false);
			}

			UiKey areaDtoAreaId;
			// Remove consumes the expectation, so a later join of the same context by the same app
			// goes on to populate the area.
			if (_restoredContexts.Remove(Tuple.Create(appInstanceId, joinedContext.Id)))
			{
				Log.Info(
					$"Restoring application {appInstanceId} joined context {joinedContext}. " +
					$"Skipping area populating");

				// We do not need area populating for restoring contexts, because
				// it had been already populated during RestoreApplicationsAsync method 
				return;
			}

			// Events for apps with no area binding only reach the storage call above.
			if (_appInstanceIdsMap.TryGetValue(appInstanceId, out areaDtoAreaId))
			{
				Log.Info($"Application {appInstanceId} joined context {joinedContext}");

				// Updates the app's set, creating it for an app that has none yet, e.g. one
				// launched outside a restore.
				var contexts = _appContexts.AddOrUpdate(
					appInstanceId,
					ImmutableHashSet.Create<PlexusContextDto>(joinedContext),
					(key, @set) => @set.Add(joinedContext));
				// Passes the app's whole current set, not just the newly joined context.
				_windowsLayoutController.Value.PopulateAreaWithContexts(areaDtoAreaId, contexts);
			}
			else
			{
				Log.Info($"No mapping to areaId for application {appInstanceId}. Skipping");
			}
		}
	}
}
