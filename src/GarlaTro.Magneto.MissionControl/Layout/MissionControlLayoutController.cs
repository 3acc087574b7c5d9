/*
 * Restores and saves the mission control layout across application bundles, each reached through
 * an ambassador proxy. Loading reads stored component layouts, rebinds in-proc components to the
 * multi-process host's application instance, and groups them by application instance. Each group
 * is handed to the restore strategy for its ambassador; when multi-process tabs are enabled, the
 * host's layout is loaded first and components with no bundle are then launched into remote areas.
 * Saving collects layouts from every ambassador, merges them with active and checkpoint layouts,
 * normalizes them and writes them to storage. Continuations run on the task factory's scheduler,
 * and save requests with a shutdown flag pass through a shared TaskContinuation guarded by a
 * latch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using Newtonsoft.Json.Linq;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    /// <summary>
    /// Implements mission control layout controller
    /// </summary>
    sealed class MissionControlLayoutController : IMissionControlLayoutController
    {
        private static readonly ILog Logger = LogManager.GetLogger<MissionControlLayoutController>();

        /// <summary>
        /// Entry point id of host components that hold a remote view; LoadLayoutAsync uses it to
        /// map correlation ids to the component keys of these hosts.
        /// </summary>
        private static readonly UiKey RemoteViewHostFactoryKey = UiKey.Create("RemoteViewHostFactoryKey");
        private readonly IAmbassadorRepository _ambassadorRepository;
        private readonly IUiComponentRepository _componentRepository;
        private readonly IRestoreEntryPointStrategy _restoreEntryPointStrategy;
        private readonly IMissionControlLayoutStorage _storage;
        private readonly IComponentLayoutStorage _componentLayoutStorage;
        private readonly TaskFactory _taskFactory;
        private readonly IDesktopShellServiceProvider _toolbarForMissionControlServiceFacade;
        private readonly ILayoutNormalizer _layoutNormalizer;
        private readonly bool _enableMultiProcessTabs;
        private readonly ICheckPointStorage _checkPointStorage;
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        /// <summary>
        /// Entered by the first shutdown save; SaveLayoutAsync(bool) saves on shutdown only when
        /// TryEnter succeeds, and otherwise only while IsOpen is true.
        /// </summary>
        private readonly Latch _shutdownLatch = new Latch();
        /// <summary>
        /// Chain that save requests are appended to, built on the same scheduler as all other
        /// continuations here.
        /// </summary>
        private readonly TaskContinuation _layoutTaskContinuation;

        public MissionControlLayoutController(
            IAmbassadorRepository ambassadorRepository,
            IUiComponentRepository componentRepository,
            IRestoreEntryPointStrategy restoreEntryPointStrategy,
            IMissionControlLayoutStorage storage,
            IComponentLayoutStorage componentLayoutStorage,
            ICheckPointStorage checkPointStorage,
            IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager,
            ILayoutNormalizer layoutNormalizer,
            TaskFactory taskFactory,
            IDesktopShellServiceProvider toolbarForMissionControlServiceFacade,
            bool enableMultiProcessTabs)
        {
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));
            Guard.ArgumentIsNotNull(storage, nameof(storage));
            Guard.ArgumentIsNotNull(componentRepository, nameof(componentRepository));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(restoreEntryPointStrategy, nameof(restoreEntryPointStrategy));
            Guard.ArgumentIsNotNull(checkPointStorage, nameof(checkPointStorage));
            Guard.ArgumentIsNotNull(multiProcHostAmbassadorManager, "inProcAmbassadorManager");
            Guard.ArgumentIsNotNull(layoutNormalizer, nameof(layoutNormalizer));
            Guard.ArgumentIsNotNull(componentLayoutStorage, "layoutComponentStorage");

            _taskFactory = taskFactory;
            _toolbarForMissionControlServiceFacade = toolbarForMissionControlServiceFacade;
            _layoutNormalizer = layoutNormalizer;
            _enableMultiProcessTabs = enableMultiProcessTabs;
            _ambassadorRepository = ambassadorRepository;
            _componentRepository = componentRepository;
            _restoreEntryPointStrategy = restoreEntryPointStrategy;
            _storage = storage;
            _componentLayoutStorage = componentLayoutStorage;
            _checkPointStorage = checkPointStorage;
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _layoutTaskContinuation = new TaskContinuation(_taskFactory.Scheduler);
        }

        private TaskScheduler Scheduler => _taskFactory.Scheduler;

        public Task LoadLayoutAsync()
        {
            Logger.Info("Mission control is loading layout.");

            // If the storage read faults, task.Result throws inside this continuation; Unwrap
            // carries that fault to the last continuation, which logs it.
            return _storage.ReadAsync().ContinueWith<Task>(task =>
            {
                var components = task.Result;

                // An empty stored layout restores nothing and completes with a finished task.
                if (components.Length == 0)
                {
                    Logger.Info("Mission control layout is empty.");
                    return ThreadingExtensions.TrueTask;
                }

                return LoadLayoutAsync(components);
            }, Scheduler)
             .Unwrap(Scheduler).ContinueWith(task =>
             {
                 // Rethrowing the first inner exception makes the returned task fault with it
                 // rather than with the AggregateException wrapper.
                 if (task.Exception != null)
                 {
                     Logger.ErrorFormat(
                         "Mission control layout could not be loaded because an error occurred {0}",
                         task.Exception.CreateLogMessage());
                     throw task.Exception.InnerException;
                 }

                 Logger.Info("Mission control layout was loaded successfully.");
             },
             Scheduler);
        }

        /// <summary>
        /// The caller's array is changed in place: in-proc entries are replaced by rebound copies
        /// before grouping.
        /// </summary>
        public async Task LoadLayoutAsync(MissionControlComponentLayout[] components)
        {
            Guard.ArgumentIsNotNull(components, nameof(components));

            Logger.InfoFormat("Load layout for {0} component(s)", components.Length);

            for (int i = 0; i < components.Length; i++)
            {
                var c = components[i];
                // Only in-proc components are rebound to the host's application and instance ids,
                // so they group together under the host's ambassador.
                if (!c.IsInProcAmbassadorComponent)
                {
                    continue;
                }

                components[i] = UpdateApplication(c, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor);
            }

            // One group per application id and instance id pair; each group is later resolved to
            // one ambassador.
            var groups = components.GroupBy(c =>
                    new DesktopShellApplicationInstanceDto(c.ApplicationId, c.ApplicationInstanceId))
                .ToDictionary(x => x.Key, x => x.ToArray());

            var ambassadorLayoutLists = new Dictionary<IAmbassadorControllerProxy, List<MissionControlComponentLayout>>();
            var unhandledComponentLayouts = new List<MissionControlComponentLayout>();

            foreach (var group in groups)
            {
                var foundAmbassador = _ambassadorRepository.GetOrCreateAmbassador(group.Key);
                // Groups whose ambassador has no bundle id are set aside; they are launched only
                // on the multi-process tab path below, and are otherwise not loaded.
                if (string.IsNullOrEmpty(foundAmbassador.BundleId))
                {
                    Logger.Info($"Bundle is not found for application {group.Key}, excluding {group.Value.Length} from layout loading");
                    unhandledComponentLayouts.AddRange(group.Value);
                    continue;
                }

                // GetOrAdd merges the lists when several groups resolve to the same ambassador
                // proxy.
                ambassadorLayoutLists
                    .GetOrAdd(foundAmbassador, new List<MissionControlComponentLayout>())
                    .AddRange(group.Value);
            }

            var ambassadorToLayouts = ambassadorLayoutLists.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToArray());

            // Only layouts that have an ambassador with a bundle are registered; set-aside layouts
            // are not.
            _componentLayoutStorage.Register(ambassadorToLayouts.SelectMany(x => x.Value));

            var layoutProxy = _ambassadorRepository.GetOrCreateMultiProcHostAmbassador();
            if (ambassadorToLayouts.TryGetValue(layoutProxy, out MissionControlComponentLayout[] currentProcLayout))
            {
                ambassadorToLayouts.Remove(layoutProxy);
                if (_enableMultiProcessTabs)
                {
                    // Order matters here: the host layout is awaited first, then the other
                    // ambassadors load in parallel, and only then are outstanding components
                    // launched.
                    await layoutProxy.LoadLayoutAsync(FixLeafNodeMultiProcessHostComponentKeys(currentProcLayout));
                    await LoadLayoutsAsync(ambassadorToLayouts);
                    // Maps each remote view host to its component key, keyed by the remote window
                    // correlation id, or by the entry point launch id when none is found. For
                    // example, a host with correlation id "abc" and key K sends an outstanding
                    // component whose launch id is "abc" into area K. Duplicate keys make
                    // ToDictionary throw.
                    var remoteAreaIds = currentProcLayout
                        .Where(x => x.EntryPointId == RemoteViewHostFactoryKey)
                        .ToDictionary( 
                            x => ExtractRemoteWindowCorerelationId(x.AmbassadorComponent) ?? x.EntryPointLaunchId,
                            x => x.AmbassadorComponent.ComponentKey);
                    // Launch failures are logged and ignored, so the load still completes once the
                    // host and the other bundles have loaded.
                    await TaskHelper.LogAndIgnoreExceptions(LoadOutstandingComponents(unhandledComponentLayouts, remoteAreaIds), Logger, "Failed to load unhandled components");
                    return;
                }
            }

            await LoadLayoutsAsync(ambassadorToLayouts);
        }

        /// <summary>
        /// Reads a nested string from the component's JSON. A missing intermediate property makes
        /// indexing null throw, and unparsable JSON throws too; both are logged and return null. A
        /// missing final value casts to null.
        /// </summary>
        private string ExtractRemoteWindowCorerelationId(BaseAmbassadorComponentLayout ambassadorComponent)
        {
            var layout = ambassadorComponent.ComponentLayout;
            try
            {
                var jLayout = JObject.Parse(layout);
                return (string)jLayout["payloadState"]["data"]["value"]["RemoteWindowCorerelationId"]["value"];
            }
            catch (Exception ex)
            {
                Logger.Error($"Error on collecting layout for ambassador {ambassadorComponent.CorrelationId}", ex);
                return null;
            }
        }

        /// <summary>
        /// Components whose layout is not an AmbassadorComponentLayout are skipped. An entry point
        /// launch id with no matching remote area is logged, and a UiKey made from the launch id is
        /// used as the area instead.
        /// </summary>
        private async Task LoadOutstandingComponents(List<MissionControlComponentLayout> componentLayouts, Dictionary<string, UiKey> remoteAreaIds)
        {
            Logger.Info($"Loading {componentLayouts.Count} obsolete component layouts");
            var ambLayouts = componentLayouts.Where(x => x.AmbassadorComponent is AmbassadorComponentLayout);
            var launchInfos = new List<LaunchInfo>();
            foreach(var ll in ambLayouts)
            {
                var id = ll.EntryPointLaunchId;
                if (!remoteAreaIds.TryGetValue(id, out var correspondingAreaId))
                {
                    Logger.Error($"Not found areaId for entryPointLaunchId={id}");
                    correspondingAreaId = UiKey.Create(id);
                }

                var launchInfo = new LaunchInfo(ll, correspondingAreaId);
                launchInfos.Add(launchInfo);
            }

            // LaunchApps is lazy, so the launches are scheduled only when WhenAll enumerates it.
            await TaskHelper.WhenAll(LaunchApps(launchInfos)).ConfigureAwait(false);
        }

        private static readonly UiKey BrowserWindowKey = UiKey.Create("BrowserWindow");
        /// <summary>
        /// Pairs a set-aside component layout with the area it is launched into; IsWeb selects the
        /// browser launch path by the entry point id.
        /// </summary>
        private class LaunchInfo
        {
            public UiKey AreaId { get; }
            public MissionControlComponentLayout LaunchLayout { get; }
            public bool IsWeb => LaunchLayout.EntryPointId == BrowserWindowKey;
            public LaunchInfo (MissionControlComponentLayout layout, UiKey areaId)
            {
                LaunchLayout = layout;
                AreaId = areaId;
            }
        }
        /// <summary>
        /// Iterator: each launch starts only as the sequence is enumerated, and enumerating it
        /// twice would launch every app again.
        /// </summary>
        private IEnumerable<Task> LaunchApps(IEnumerable<LaunchInfo> launchInfos)
        {
            foreach (var launchInfo in launchInfos)
            {
                var layout = launchInfo.LaunchLayout;
                // Each launch runs on the thread pool. The web path passes the application id and
                // the inner web content state; the other path passes the entry point id and the
                // application id, with the whole payloadState serialized.
                var launchTask = TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    var ambassadorLayout = layout.AmbassadorComponent.ComponentLayout;
                    if (launchInfo.IsWeb)
                    {
                        var innerAppLayout = ExtractInnerWebLayout(ambassadorLayout);
                        await _toolbarForMissionControlServiceFacade.LaunchMagnetoApp(
                            layout.ApplicationId,
                            layout.EntryPointLaunchId,
                            null,
                            launchInfo.AreaId,
                            innerAppLayout);
                    }
                    else
                    {
                        var appId = layout.ApplicationId;
                        var innerAppLayout = ExtractInnerDotNetLayout(ambassadorLayout);
                        await _toolbarForMissionControlServiceFacade.LaunchMagnetoDotNetApp(
                            layout.EntryPointId,
                            layout.EntryPointLaunchId,
                            null,
                            launchInfo.AreaId,
                            appId,
                            innerAppLayout);
                    }
                });

                // Each yielded task is wrapped by TaskHelper.LogAndIgnoreExceptions, with the
                // instance id in the failure message.
                yield return TaskHelper.LogAndIgnoreExceptions(launchTask, Logger, $"Failed to load {layout.ApplicationInstanceId}");
            }
        }

        /// <summary>
        /// Re-serializes the payloadState token as JSON; a missing token serializes to the text
        /// null, and invalid JSON throws from Parse, faulting the launch task.
        /// </summary>
        private string ExtractInnerDotNetLayout(string ambassadorComponentLayout)
        {
            var jLayout = JObject.Parse(ambassadorComponentLayout);
            var extractedToken = jLayout["payloadState"];
            return Newtonsoft.Json.JsonConvert.SerializeObject(extractedToken);
        }

        /// <summary>
        /// Drills through two nested contentState levels and returns the inner value as a string;
        /// any missing level throws when indexing null.
        /// </summary>
        private string ExtractInnerWebLayout(string ambassadorComponentLayout)
        {
            var jLayout = JObject.Parse(ambassadorComponentLayout);
            var extractedToken = jLayout["payloadState"]["data"]["value"]["contentState"]["data"]["value"]["contentState"];
            return (string)extractedToken;
        }

        public Task<MissionControlComponentLayout[]> GetLayoutAsync()
        {
            Logger.Info("Mission control is collecting layout.");
            // Called only for its side effect, so the host ambassador exists before the
            // ambassadors are listed.
            _ambassadorRepository.GetOrCreateMultiProcHostAmbassador();

            var ambassadors = _ambassadorRepository.GetAmbassadors();
            var getLayoutTasks = new Task<MissionControlComponentLayout[]>[ambassadors.Length];

            for (var index = 0; index < ambassadors.Length; index++)
            {
                getLayoutTasks[index] = GetLayoutAsync(ambassadors[index]);
            }

            // TaskFactory.ContinueWhenAll rejects an empty task array, so a single completed empty
            // result is used; the loop below reads only ambassadors.Length entries, so this
            // placeholder is never read.
            if (getLayoutTasks.Length == 0)
            {
                getLayoutTasks = new Task<MissionControlComponentLayout[]>[1];
                getLayoutTasks[0] = new MissionControlComponentLayout[0].FromValue();
            }

            return _taskFactory.ContinueWhenAll(getLayoutTasks, _ =>
            {
                var successfulAmbassadorNames = new HashSet<string>();
                var currentLayouts = new List<MissionControlComponentLayout>();

                // Each ambassador's failure is logged and its layouts are left out, so one failing
                // bundle does not stop the collection.
                for (var i = 0; i < ambassadors.Length; ++i)
                {
                    var task = getLayoutTasks[i];
                    var exception = task.Exception;
                    var appInstanceId = ambassadors[i].ApplicationInstanceId;

                    if (exception == null)
                    {
                        successfulAmbassadorNames.Add(appInstanceId);
                        currentLayouts.AddRange(task.Result);
                    }
                    else
                        Logger.ErrorFormat("Error on collecting layout for ambassador {0}", exception.InnerException, appInstanceId);
                }

                var activeLayouts = _componentLayoutStorage.GetActiveLayouts();

                var checkPointLayouts = _checkPointStorage.GetLatestCheckPointComponents();

                Logger.InfoFormat("Mission control collected {0} current components, {1} active components, {2} checkpoint components", currentLayouts.Count, activeLayouts.Count, checkPointLayouts.Count);
                // The concatenation is lazy and is enumerated only inside Normalize, after the
                // current layouts are registered; its order is active, then checkpoint, then
                // current layouts.
                var activeAndCheckPointLayouts = activeLayouts.Concat(checkPointLayouts).Concat(currentLayouts);
                _componentLayoutStorage.Register(currentLayouts);

                var normalizedLayouts = _layoutNormalizer.Normalize(activeAndCheckPointLayouts);
                Logger.InfoFormat("Layout was normalized. {0} component layouts will be saved", normalizedLayouts.Length);

                return normalizedLayouts;
            }).ContinueWith(task =>
            {
                // A fault in the merge step is logged and its inner exception rethrown to the
                // caller.
                if (task.Exception != null)
                {
                    Logger.ErrorFormat("Mission control did not collect layout due to {0}.",
                        task.Exception.CreateLogMessage());
                    throw task.Exception.InnerException;
                }

                Logger.Info("Mission collected layout successfully.");
                return task.Result;
            }, Scheduler);
        }

        public Task SaveLayoutAsync(bool isMissionControlShuttingDown)
        {
            return _layoutTaskContinuation.Continue(() =>
            {
                // Example: a shutdown save enters the latch and saves, and a second shutdown save
                // fails TryEnter and is skipped. A regular save proceeds only while IsOpen is
                // true; every skipped request completes with a finished task.
                if (isMissionControlShuttingDown && _shutdownLatch.TryEnter()
                    || !isMissionControlShuttingDown && _shutdownLatch.IsOpen)
                {
                    return SaveLayoutAsync();
                }

                return ThreadingExtensions.TrueTask;
            });
        }

        public void RemoveApplicationBundleCheckPoint(string checkPointId)
        {
            // A null id throws synchronously here instead of returning a faulted task.
            Guard.ArgumentIsNotNull(checkPointId, nameof(checkPointId));

            Logger.InfoFormat("Remove checkpoint, id='{0}'", checkPointId);

            _checkPointStorage.RemoveCheckPoint(checkPointId);
        }

        public Task<MissionControlComponentLayout[]> GetAmbassadorLayoutAsync(string applicationInstanceId)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));

            Logger.InfoFormat("Get ambassador layout, app instance id='{0}'", applicationInstanceId);

            // An unknown instance id yields a faulted task carrying ArgumentOutOfRangeException
            // rather than a synchronous throw.
            if (!_ambassadorRepository.TryGetAmbassador(applicationInstanceId, out var ambassador))
            {
                var error = $"There is no {applicationInstanceId} ambassador.";
                Logger.Warn(error);
                return ThreadingExtensions.FromException<MissionControlComponentLayout[]>(new ArgumentOutOfRangeException(error));
            }

            return GetLayoutAsync(ambassador);
        }

        public Task<string> CreateApplicationBundleCheckPoint(string applicationInstanceId)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));

            Logger.InfoFormat("Create checkpoint, app instance id='{0}'", applicationInstanceId);

            // The checkpoint stores this bundle's current layout; the returned task carries the id
            // that CreateCheckPoint produces.
            return GetAmbassadorLayoutAsync(applicationInstanceId)
                .ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        Logger.ErrorFormat("Failed to save {1} checkpoint due to {0}.",
                            task.Exception.CreateLogMessage(), applicationInstanceId);
                        throw task.Exception.InnerException;
                    }

                    return _checkPointStorage.CreateCheckPoint(applicationInstanceId, task.Result);
                }, _taskFactory.Scheduler);
        }

        public Task RestoreApplicationBundleCheckPoint(string checkPointId)
        {
            Logger.InfoFormat("Restore checkpoint, id='{0}'", checkPointId);

            // Only exceptions from reading the checkpoint are caught here; the async
            // LoadLayoutAsync reports its own failures through the returned task. The id is not
            // guarded, so a null id reaches the storage call.
            try
            {
                var checkPointComponents = _checkPointStorage.GetCheckPointComponents(checkPointId);
                return LoadLayoutAsync(checkPointComponents.ToArray());
            }
            catch (Exception ex)
            {
                return ThreadingExtensions.FromException<bool>(new InvalidOperationException($"There is no {checkPointId} checkpoint to restore", ex));
            }
        }

        public Task SaveLayoutAsync()
        {
            // If collection faults, collectLayoutTask.Result throws in the first continuation and
            // the fault reaches the logging step. This overload does not consult the shutdown
            // latch.
            return GetLayoutAsync().ContinueWith(collectLayoutTask => _storage.WriteAsync(collectLayoutTask.Result.ToArray()), Scheduler)
                .Unwrap(Scheduler)
                .ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        Logger.ErrorFormat("Mission control did not save layout due to {0}.", task.Exception.CreateLogMessage());
                        throw task.Exception.InnerException;
                    }

                    Logger.Info("Mission control saved layout successfully.");
                }, Scheduler);
        }

        private Task LoadLayoutsAsync(Dictionary<IAmbassadorControllerProxy, MissionControlComponentLayout[]> ambassadorToLayouts)
        {
            // No ambassadors to restore completes at once.
            if (ambassadorToLayouts.Count == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            // One restore per ambassador starts in parallel; when all finish, their failures are
            // combined by AggregateExceptions and thrown, so the returned task faults only after
            // every restore has ended.
            var loadLayoutTasks = ambassadorToLayouts.Select(group => LoadLayoutAsync(group.Key, group.Value)).ToArray();
            return _taskFactory.ContinueWhenAll(loadLayoutTasks, tasks =>
            {
                AggregateException exception = tasks.AggregateExceptions();
                if (exception != null)
                {
                    throw exception;
                }
            });
        }

        /// <summary>
        /// Keeps the entry point, the ambassador component and the in-proc flag, and replaces only
        /// the application and instance ids.
        /// </summary>
        private MissionControlComponentLayout UpdateApplication(MissionControlComponentLayout component, DesktopShellApplicationInstanceDto applicationInstanceDescriptor)
        {
            return new MissionControlComponentLayout(
                component.EntryPointId,
                component.EntryPointLaunchId,
                applicationInstanceDescriptor.ApplicationId,
                applicationInstanceDescriptor.ApplicationInstanceId,
                component.AmbassadorComponent,
                component.IsInProcAmbassadorComponent);
        }

        private Task LoadLayoutAsync(IAmbassadorControllerProxy ambassador, MissionControlComponentLayout[] components)
        {
            // StartNew runs ExecuteAsync on the factory's scheduler, and Unwrap yields the
            // restore's own task; a failure is logged with the ambassador and its inner exception
            // rethrown.
            return _taskFactory.StartNew(() => _restoreEntryPointStrategy.ExecuteAsync(ambassador, components))
                .Unwrap(Scheduler).ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        Logger.ErrorFormat("Mission control did not load layout for {0} due to {1}.", ambassador,
                            task.Exception.CreateLogMessage());
                        throw task.Exception.InnerException;
                    }
                }, Scheduler);
        }

        private Task<MissionControlComponentLayout[]> GetLayoutAsync(IAmbassadorControllerProxy ambassador)
        {
            Logger.InfoFormat("Mission control is getting layout from application bundle {0}.",
                ambassador.ApplicationInstanceId);

            // A disconnected bundle yields an empty layout without being queried; the host
            // ambassador is queried whether or not it is connected.
            if (!ambassador.IsMultiProcHostAmbassador && !ambassador.IsConnected)
            {
                Logger.InfoFormat("Application bundle {0} is not connected. Empty layout was returned.",
                    ambassador.ApplicationInstanceId);
                return new MissionControlComponentLayout[0].FromValue();
            }

            return ambassador.GetLayoutAsync().ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        Logger.ErrorFormat(
                            "Mission control did not get layout from application bundle {0} due to {1}.",
                            ambassador.ApplicationInstanceId, task.Exception.CreateLogMessage());
                        // Rethrows the whole AggregateException, so the resulting fault nests it
                        // one level deeper than the other continuations here do.
                        throw task.Exception;
                    }

                    Logger.InfoFormat("Mission control got layout from application bundle {0}.",
                        ambassador.ApplicationInstanceId);

                    var layouts = task.Result;
                    var resultLayouts = new List<MissionControlComponentLayout>();

                    foreach (var componentLayout in layouts)
                    {
                        // The component key is scoped by the bundle's instance id; components with
                        // no registered entry point are dropped from the result.
                        var componentKey =
                            new ComponentKey(componentLayout.ComponentKey, ambassador.ApplicationInstanceId);

                        var foundEntryPoint =
                            _componentRepository.TryGetComponentEntryPoint(componentKey, out var entryPoint);

                        if (foundEntryPoint)
                        {
                            // The in-proc flag is set from whether this ambassador is the host;
                            // LoadLayoutAsync reads the same flag to rebind these components on
                            // the next load.
                            var layout = new MissionControlComponentLayout(UiKey.Create(entryPoint.EntryPoint.EntryPointId),
                                entryPoint.EntryPoint.EntryPointInstanceId,
                                entryPoint.Application.ApplicationId,
                                entryPoint.Application.ApplicationInstanceId,
                                componentLayout,
                                ambassador.IsMultiProcHostAmbassador);
                            resultLayouts.Add(layout);
                        }
                    }

                    return resultLayouts.ToArray();
                }, Scheduler);
        }

        private BaseAmbassadorComponentLayout[] FixLeafNodeMultiProcessHostComponentKeys(MissionControlComponentLayout[] currentProcLayout)
        {
            // For each root, leaf keys are first replaced by correlation ids. If any leaf changed,
            // the root's tab host content state is rewritten with those changes, and the rewritten
            // root is stored under its key. Every node is then emitted in pre-order, using its
            // updated layout when one exists.
            var roots = currentProcLayout.GetComponentHierarchy();
            var layouts = new List<BaseAmbassadorComponentLayout>(currentProcLayout.Length);
            foreach (var root in roots)
            {
                var componentKeyUpdates = CollectComponentKeyUpdates(root);
                if (componentKeyUpdates.Count > 0)
                {
                    var rootLayout = _layoutNormalizer.UpdateTabHostWindowContentState(root.Layout, componentKeyUpdates);
                    componentKeyUpdates.Add(rootLayout.AmbassadorComponent.ComponentKey, rootLayout.AmbassadorComponent);
                }

                foreach (var n in Traverse(root))
                {
                    var originalLayout = n.Layout.AmbassadorComponent;
                    // Lookups use the original component key, so nodes that were not updated are
                    // emitted unchanged.
                    componentKeyUpdates.TryGetValue(originalLayout.ComponentKey, out var updatedLayout);
                    layouts.Add(updatedLayout ?? originalLayout);
                }
            }

            return layouts.ToArray();
        }

        /// <summary>
        /// Recursive pre-order walk: a node comes before its children, and each level of depth adds
        /// a nested iterator.
        /// </summary>
        private static IEnumerable<IMissionControlLayoutNode> Traverse(IMissionControlLayoutNode current)
        {
            yield return current;
            foreach (var child in current.Children)
            {
                foreach (var n in Traverse(child))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// Only leaves with an AmbassadorComponentLayout whose key differs from their correlation
        /// id are rebuilt, and the result is keyed by the old key. Example: a leaf with key K1 and
        /// correlation id C1 maps K1 to a layout built with C1 in both the first and last
        /// constructor positions.
        /// </summary>
        private static Dictionary<UiKey, BaseAmbassadorComponentLayout> CollectComponentKeyUpdates(IMissionControlLayoutNode current)
        {
            var result = new Dictionary<UiKey, BaseAmbassadorComponentLayout>();
            foreach (var n in Traverse(current))
            {
                if (n.IsLeaf)
                {
                    var l = n.Layout.AmbassadorComponent as AmbassadorComponentLayout;

                    if (l != null && l.ComponentKey != l.CorrelationId)
                    {
                        // An empty correlation id is replaced by a fresh UiKey.Create(), so each
                        // call yields a different key for that leaf.
                        var correlationId = l.CorrelationId.IsEmpty ? UiKey.Create() : l.CorrelationId;
                        result[l.ComponentKey] = new AmbassadorComponentLayout(correlationId, l.RegionKey, l.FactoryKey, l.ComponentLayout, correlationId);
                    }
                }
            }

            return result;
        }
    }
}
