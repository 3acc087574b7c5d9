/*
 * Restores the entry points of one ambassador's saved component layout; the strategy checks its
 * inputs and hands them to a new workflow object per call. The workflow splits the components into
 * load groups by hierarchy, records each component's entry-point descriptor by component key,
 * shows splash screens for windows, and registers itself with the repository as an entry-point
 * source until every group has finished. Each group launches its entry points through the
 * observer, asks the ambassador to load the components whose launch succeeded, then reports each
 * entry point of the group as ended or faulted. Continuations run on the task factory's scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Magneto.MissionControl.UI.Components;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal sealed class RestoreEntryPointStrategy : IRestoreEntryPointStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger<RestoreEntryPointStrategy>();

        private readonly ISplashScreenController _splashScreenController;
        private readonly IEntryPointSourceSubject _componentRepository;
        private readonly IEntryPointObserver _entryPointObserver;
        private readonly TaskFactory _taskFactory;

        public RestoreEntryPointStrategy(ISplashScreenController splashScreenController, IEntryPointSourceSubject componentRepository, IEntryPointObserver entryPointObserver, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(splashScreenController, "splashScreenController");
            Guard.ArgumentIsNotNull(componentRepository, "componentRepository");
            Guard.ArgumentIsNotNull(entryPointObserver, "entryPointObserver");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            _splashScreenController = splashScreenController;
            _componentRepository = componentRepository;
            _entryPointObserver = entryPointObserver;
            _taskFactory = taskFactory;
        }

        public Task ExecuteAsync(IAmbassadorControllerProxy ambassador, MissionControlComponentLayout[] components)
        {
            Guard.ArgumentIsNotNull(ambassador, "ambassador");
            Guard.ArgumentIsNotNull(components, "components");

            // A fresh workflow per call keeps the key-to-entry-point map and the source
            // registration tied to this one ambassador, so concurrent restores do not share state.
            var workflow = new RestoreEntryPointWorkflow(this, ambassador, components);
            return workflow.ExecuteAsync();
        }

        /// <summary>
        /// Acts both as the entry-point source that the repository queries while the restore runs
        /// and as the visitor that decides which components get a splash screen.
        /// </summary>
        private sealed class RestoreEntryPointWorkflow : IUiComponentEntryPointSource, IAmbassadorComponentLayoutVisitor
        {
            private readonly IEntryPointObserver _entryPointObserver;
            private readonly ISplashScreenController _splashScreenController;
            private readonly IEntryPointSourceSubject _componentRepository;
            private readonly TaskScheduler _scheduler;
            private readonly IAmbassadorControllerProxy _ambassador;
            private readonly MissionControlComponentLayout[] _components;
            /// <summary>
            /// Maps an ambassador component key to the descriptor of the entry point that owns it;
            /// filled in ExecuteAsync before any visit or registration, so Visit and
            /// TryGetEntryPoint can read it. A later component with the same key overwrites the
            /// earlier entry.
            /// </summary>
            private readonly Dictionary<UiKey, DesktopShellApplicationEntryPointInstanceDto> _componentToEntryPoints;
            private readonly TaskFactory _taskFactory;

            public RestoreEntryPointWorkflow(RestoreEntryPointStrategy owner, IAmbassadorControllerProxy ambassador, MissionControlComponentLayout[] components)
            {
                _taskFactory = owner._taskFactory;
                _scheduler = _taskFactory.Scheduler;
                _ambassador = ambassador;
                _components = components;
                _entryPointObserver = owner._entryPointObserver;
                _componentRepository = owner._componentRepository;
                _splashScreenController = owner._splashScreenController;
                _componentToEntryPoints = new Dictionary<UiKey, DesktopShellApplicationEntryPointInstanceDto>();
            }

            public void Visit(WindowAmbassadorComponentLayout component)
            {
                Guard.ArgumentIsNotNull(component, "component");

                // Windows flagged to skip the splash on restore get no splash call at all.
                if (component.Window.ShouldSkipSplashOnRestore)
                    return;

                DesktopShellApplicationEntryPointInstanceDto entryPoint;
                // Without a recorded descriptor there is nothing to pass to the splash controller,
                // so the window is skipped.
                if (!_componentToEntryPoints.TryGetValue(component.ComponentKey, out entryPoint))
                    return;

                RestoreEntryPointStrategy.Logger.InfoFormat("Splash screen is shown for {0} with entry point {1}", component.ComponentKey, entryPoint);
                // The splash key pairs the component key with this ambassador's application
                // instance id, so equal component keys in different ambassadors stay distinct.
                _splashScreenController.OnBeginRestoreWindow(new ComponentKey(component.ComponentKey, _ambassador.ApplicationInstanceId), entryPoint, component.Window);
            }

            public void Visit(AmbassadorComponentLayout component)
            {
            }

            public bool TryGetEntryPoint(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
            {
                Guard.ArgumentIsNotNull(applicationInstanceId, "applicationInstanceId");
                Guard.ArgumentIsNotNull(descriptor, "descriptor");

                // Queries for another application instance are answered with no entry point, since
                // the map only covers this ambassador.
                if (_ambassador.ApplicationInstanceId != applicationInstanceId)
                {
                    entryPoint = null;
                    return false;
                }
                return _componentToEntryPoints.TryGetValue(descriptor.ComponentKey, out entryPoint);
            }

            public Task ExecuteAsync()
            {
                // An empty layout completes at once without registering the source or notifying
                // the observer.
                if (_components.Length == 0)
                {
                    RestoreEntryPointStrategy.Logger.InfoFormat("Ambassador {0} (bundle {1}): layout is empty", _ambassador.ApplicationInstanceId, _ambassador.BundleId);
                    return ThreadingExtensions.TrueTask;
                }
                RestoreEntryPointStrategy.Logger.InfoFormat("Ambassador {0} (bundle {1}): load layout for {2} components", _ambassador.ApplicationInstanceId, _ambassador.BundleId, _components.Length);

                var loadGroups = GetLoadGroups();

                // Every component is recorded before it is visited, because the window visit looks
                // up the same key to pass the descriptor to the splash controller; this runs for
                // all groups before any loading starts.
                foreach (var component in loadGroups.SelectMany(x => x))
                {
                    _componentToEntryPoints[component.AmbassadorComponent.ComponentKey] = GetEntryPointInstanceDescriptor(component);
                    component.AmbassadorComponent.Accept(this);
                }
                RestoreEntryPointStrategy.Logger.DebugFormat("Ambassador {0}: loading {1} groups of components", _ambassador.ApplicationInstanceId, loadGroups.Count);
                // The returned token keeps this workflow registered as an entry-point source; it
                // is disposed only when all groups have finished, whether they succeeded or
                // failed.
                var token = _componentRepository.RegisterEntryPointSource(this);

                // Groups load concurrently; once all are done, failures from any group are
                // combined by AggregateExceptions and rethrown so the returned task faults, while
                // a clean run completes normally.
                return _taskFactory.ContinueWhenAll(loadGroups.Select(ExecuteAsync).ToArray(), tasks =>
                {
                    token.Dispose();
                    var errors = tasks.AggregateExceptions();
                    if (errors != null)
                        throw errors;
                });
            }

            private List<MissionControlComponentLayout[]> GetLoadGroups()
            {
                try
                {
                    return _components.GetComponentHierarchy().Select(x => GetNodeLayouts(x)).ToList();
                }
                catch (Exception error)
                {
                    RestoreEntryPointStrategy.Logger.WarnFormat("Ambassador {0}: failed to split components", error, _ambassador.ApplicationInstanceId);
                    // If the hierarchy cannot be built, all components are loaded as one group,
                    // without the shared-id rewrite that GetNodeLayouts applies.
                    return new List<MissionControlComponentLayout[]> { _components };
                }
            }

            private MissionControlComponentLayout[] GetNodeLayouts(IMissionControlLayoutNode rootNode)
            {
                // Flattens the node depth-first, parent before children, so the root's layout is
                // always first.
                var componentLayouts = EnumerateNode(rootNode).Select(x => x.Layout).ToArray();
                // A group of exactly two layouts, a root and its single descendant, is rewritten
                // so both carry the same id; for example, correlation ids A and A keep A, while A
                // and B both get a freshly created key.
                if (2 == componentLayouts.Length)
                {
                    var idUpdater = new WindowEntryPointInstanceUpdater(componentLayouts[0], componentLayouts[1]);
                    componentLayouts[0] = idUpdater.UpdateInstanceId(componentLayouts[0]);
                    componentLayouts[1] = idUpdater.UpdateInstanceId(componentLayouts[1]);
                }
                return componentLayouts;
            }

            private IEnumerable<IMissionControlLayoutNode> EnumerateNode(IMissionControlLayoutNode node)
            {
                yield return node;
                foreach (var child in node.Children)
                    foreach (var descendant in EnumerateNode(child))
                        yield return descendant;
            }

            private Task ExecuteAsync(MissionControlComponentLayout[] componentLayouts)
            {
                // Components are grouped by their entry-point descriptor so each entry point is
                // launched once, with the list of ambassador components that depend on it.
                var tasks = componentLayouts
                    .GroupBy(GetEntryPointInstanceDescriptor, x => x.AmbassadorComponent)
                    .ToDictionary(x => x.Key, x => new List<BaseAmbassadorComponentLayout>(x))
                    .Select(x => LoadEntryPointAsync(x.Key, x.Value))
                    .ToList();

                RestoreEntryPointStrategy.Logger.DebugFormat("Ambassador {0} (bundle {1}): load layout for {2} components of {3} entry points", _ambassador.ApplicationInstanceId, _ambassador.BundleId, componentLayouts.Length, tasks.Count);

                // No tasks only happens for an empty group, which then completes at once.
                if (0 == tasks.Count)
                    return ThreadingExtensions.TrueTask;

                return _taskFactory.ContinueWhenAll(tasks.ToArray(), _ =>
                                        {
                                            // Launches that faulted yield an empty list here, so
                                            // their components are left out and the ambassador is
                                            // asked to load only the rest; if nothing remains the
                                            // load call is skipped.
                                            var components = tasks.SelectMany(task => task.Result).ToList();
                                            return 0 == components.Count
                                                            ? ThreadingExtensions.TrueTask
                                                            : _ambassador.LoadLayoutAsync(components.ToArray());
                                        }).Unwrap(_scheduler).ContinueWith(task =>
                                        {
                                            // Every distinct entry point in the group is notified,
                                            // so the observer hears an end or a fault for each one
                                            // it was told to begin.
                                            var descriptors = componentLayouts.Select(GetEntryPointInstanceDescriptor).Distinct().ToArray();
                                            if (task.Exception != null)
                                            {
                                                foreach (var descriptor in descriptors)
                                                    OnFaultedEntryPoint(descriptor, task.Exception.InnerException);
                                                RestoreEntryPointStrategy.Logger.ErrorFormat("Failed to restore entry points due to {0}", task.Exception.CreateLogMessage());
                                                // Rethrowing the inner exception faults this group's
                                                // task, which the ContinueWhenAll in the outer
                                                // ExecuteAsync collects into its aggregated error.
                                                throw task.Exception.InnerException;
                                            }
                                            else
                                            {
                                                foreach (var descriptor in descriptors)
                                                    OnEndLaunchEntryPoint(descriptor);
                                            }
                                        }, _scheduler);
            }

            /// <summary>
            /// Builds the descriptor from the layout's application and entry-point ids and its
            /// entry-point launch id, paired with this ambassador's application instance id rather
            /// than the layout's own.
            /// </summary>
            private DesktopShellApplicationEntryPointInstanceDto GetEntryPointInstanceDescriptor(MissionControlComponentLayout component)
            {
                return new DesktopShellApplicationEntryPointInstanceDto(
                    new DesktopShellApplicationInstanceDto(component.ApplicationId, _ambassador.ApplicationInstanceId),
                    new DesktopShellEntryPointInstanceDto(component.EntryPointId.ToString(), component.EntryPointLaunchId));
            }

            private Task<IEnumerable<BaseAmbassadorComponentLayout>> LoadEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, List<BaseAmbassadorComponentLayout> components)
            {
                RestoreEntryPointStrategy.Logger.DebugFormat("LoadEntryPointAsync({0}, {1} components)", descriptor, components.Count);
                return _entryPointObserver.OnBeginLaunchEntryPointAsync(descriptor, DesktopShellOpenReason.Layout)
                            .ContinueWith<IEnumerable<BaseAmbassadorComponentLayout>>(
                            task =>
                            {
                                // A failed launch is reported right away and turned into an empty
                                // result instead of a fault, so one bad entry point does not stop
                                // the group's other entry points from loading.
                                if (task.Exception != null)
                                {
                                    OnFaultedEntryPoint(descriptor, task.Exception.InnerException);
                                    return Enumerable.Empty<BaseAmbassadorComponentLayout>();
                                }
                                return components;
                            }, _scheduler);
            }

            private void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto entryPoint)
            {
                RestoreEntryPointStrategy.Logger.InfoFormat("OnEndLaunchEntryPoint({0})", entryPoint);
                _entryPointObserver.OnEndLaunchEntryPoint(entryPoint);
            }

            private void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception exception)
            {
                RestoreEntryPointStrategy.Logger.InfoFormat("OnFaultedEntryPoint({0})", descriptor);
                _entryPointObserver.OnFaultedEntryPoint(descriptor, exception);
            }

            /// <summary>
            /// Rebuilds a pair of layouts so both share one id, visiting each ambassador component
            /// to create a copy carrying that id.
            /// </summary>
            private class WindowEntryPointInstanceUpdater : IAmbassadorComponentLayoutVisitor
            {
                private readonly UiKey _newInstanceId;
                private BaseAmbassadorComponentLayout _componentLayout;

                public WindowEntryPointInstanceUpdater(MissionControlComponentLayout windowLayout, MissionControlComponentLayout tabLayout)
                {
                    var idWindow = windowLayout.AmbassadorComponent.CorrelationId;
                    var idTab = tabLayout.AmbassadorComponent.CorrelationId;
                    // The existing correlation id is kept only when both components already share
                    // it and it is not UiKey.Empty; any mismatch or empty id gets a new key.
                    if (idTab == idWindow && idTab != UiKey.Empty)
                        _newInstanceId = idTab;
                    else
                        _newInstanceId = UiKey.Create();
                }

                public MissionControlComponentLayout UpdateInstanceId(MissionControlComponentLayout layout)
                {
                    // Cleared before each visit because the field is reused across both calls; a
                    // visit that matched no overload would otherwise leave the previous component
                    // in place.
                    _componentLayout = null;
                    layout.AmbassadorComponent.Accept(this);
                    return new MissionControlComponentLayout(layout.EntryPointId, _newInstanceId.ToString(), layout.ApplicationId, layout.ApplicationInstanceId, _componentLayout, layout.IsInProcAmbassadorComponent);
                }

                public void Visit(AmbassadorComponentLayout component)
                {
                    _componentLayout = new AmbassadorComponentLayout(component.ComponentKey, component.RegionKey, component.FactoryKey, component.ComponentLayout, _newInstanceId);
                }

                public void Visit(WindowAmbassadorComponentLayout component)
                {
                    _componentLayout = component.Create(_newInstanceId);
                }
            }
        }
    }
}
