/*
 * Cleans a saved set of component layouts before restore, so that the host windows of this process
 * and the windows of other application instances agree with each other. Normalize groups the flat
 * input by application instance and component key, then builds a forest of Desktop and WorkArea
 * window trees, dropping trees that have an unknown region, are empty or can't be read.
 * HostWindowInspector prunes host tabs that point to no remote component and removes containers
 * left empty. It then rewrites each surviving window's list of contained keys and records which
 * remote components still have a tab. Remote windows whose single tab was not recorded are
 * removed, and the remaining components are returned as a flat array.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    /// <summary>
    /// Each Normalize call builds a fresh LayoutDataContainer and HostWindowInspector, and the
    /// injected handlers are only read, so no state carries over between calls.
    /// </summary>
    internal sealed class LayoutNormalizer : ILayoutNormalizer
    {
        /// <summary>
        /// Region keys a root component may have. A root with any other region key is removed with
        /// its whole subtree during parsing, while status bar and menu roots stay in the output but
        /// are left out of the window forest.
        /// </summary>
        private static readonly HashSet<UiKey> WellKnownRootKeys = new HashSet<UiKey>(
            new[]
            {
                WorkAreaRegionBuilder.Key,
                DesktopRegionBuilder.Key,
                StatusBarRegionBuilder.Key,
                MenuRegionBuilder.Key,
                ApplicationMenuRegionBuilder.Key,
            });

        private static readonly ILog Logger = LogManager.GetLogger<LayoutNormalizer>();

        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        private readonly ISerializer _jsonSerializer;
        /// <summary>
        /// Reads a host tab's PayloadState as the layout of the component that tab shows, which is
        /// how a tab is linked to a remote window.
        /// </summary>
        private readonly IStateHandler<MissionControlComponentLayout> _tabLayoutReader;
        /// <summary>
        /// Reads a window root's ComponentContainerState; its ShouldSkipSplashOnRestore flag
        /// decides how small a window tree may be and still be kept.
        /// </summary>
        private readonly IStateHandler<WindowLayout> _windowStateLayoutReader;
        /// <summary>
        /// Reads and writes the first-format list of keys contained in a window; it is the source
        /// for the V2 upgrade and also rewrites the list when pruned keys are dropped.
        /// </summary>
        private readonly IStateHandler<CompositeContentLayoutContainer> _windowPayloadLayoutReader;
        /// <summary>
        /// Writes the V2 content state, which pairs each contained key with its replacement key.
        /// </summary>
        private readonly IStateHandler<CompositeContentLayoutContainerV2> _mptHostWindowContentHandler;
        /// <summary>
        /// Reads and writes the outer container in a window's PayloadState, which wraps both the
        /// content state and the parameter state.
        /// </summary>
        private readonly IStateHandler<ContentStateContainer> _windowContentStateHandler;
        
        public LayoutNormalizer(
            IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager,
            ISerializer jsonSerializer,
            IStateHandler<MissionControlComponentLayout> tabLayoutReader,
            IStateHandler<WindowLayout> windowStateLayoutReader,
            IStateHandler<CompositeContentLayoutContainer> windowPayloadLayoutReader,
            IStateHandler<CompositeContentLayoutContainerV2> mptHostWindowContentHandler,
            IStateHandler<ContentStateContainer> windowContentStateHandler)
        {
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _jsonSerializer = jsonSerializer;
            _tabLayoutReader = tabLayoutReader;
            _windowStateLayoutReader = windowStateLayoutReader;
            _windowPayloadLayoutReader = windowPayloadLayoutReader;
            _mptHostWindowContentHandler = mptHostWindowContentHandler;
            _windowContentStateHandler = windowContentStateHandler;
        }

        /// <summary>
        /// Order matters here: CleanupHostNodes must run before the remote-window loop, because
        /// HasTabForRemoteWindow answers only from the remote components that cleanup records. For
        /// example, a remote window W of instance B survives when some host tab reads back to W's
        /// single tab T; if none does, W and its subtree are removed and a warning is logged.
        /// </summary>
        public MissionControlComponentLayout[] Normalize(IEnumerable<MissionControlComponentLayout> layout)
        {
            // Parsing already removes invalid window trees; the id of this process's instance is
            // what later tells host windows apart from remote ones.
            var layoutData = LayoutDataContainer.Parse(this, layout, _windowStateLayoutReader, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor.ApplicationInstanceId);

            var hostWindowInspector = new HostWindowInspector(this, layoutData);
            hostWindowInspector.CleanupHostNodes();

            // Removing trees here only edits the component dictionaries and not the forest being
            // enumerated, so the loop can delete while it iterates.
            foreach (var remoteWindowNode in layoutData.GetAmbassadorRemoteWindowNodes())
            {
                // A remote window node is expected to hold exactly one child, its tab component;
                // Single throws if it holds zero or several.
                var remoteWindowTabLayout = remoteWindowNode.Children.Single().Layout;

                if (!hostWindowInspector.HasTabForRemoteWindow(remoteWindowTabLayout))
                {
                    layoutData.RemoveNodeTreeFromLayout(remoteWindowNode);

                    Logger.WarnFormat("Remote window without corresponding host tab counterpart was removed from layout. App instance id {0}. Window {1} ({2}). Component {3} ({4}). Entry point {5} ({6})",
                        remoteWindowNode.Layout.ApplicationInstanceId,
                        remoteWindowNode.Layout.AmbassadorComponent.ComponentKey,
                        remoteWindowNode.Layout.AmbassadorComponent.FactoryKey,
                        remoteWindowTabLayout.AmbassadorComponent.ComponentKey,
                        remoteWindowTabLayout.AmbassadorComponent.FactoryKey,
                        remoteWindowTabLayout.EntryPointId,
                        remoteWindowTabLayout.EntryPointLaunchId);
                }
            }

            // Removed components are gone from the dictionaries, so the result is the input minus
            // every pruned node, with duplicate keys already collapsed during parsing.
            return layoutData.GetResultingLayout();
        }

        /// <summary>
        /// Upgrades a host window's content state from the first format to V2 while renaming
        /// contained keys. Keys found in areaIdUpdateMapping are paired with the mapped layout's
        /// ComponentKey, and all other keys with themselves. For keys [A, B] and a mapping from A
        /// to a layout whose key is C, the result holds (A, C) and (B, B). If either state layer
        /// can't be read, the input layout is returned unchanged.
        /// </summary>
        public MissionControlComponentLayout UpdateTabHostWindowContentState(
            MissionControlComponentLayout windowLayout,
            Dictionary<UiKey, BaseAmbassadorComponentLayout> areaIdUpdateMapping)
        {
            return UpdateWindowContentState(windowLayout, _windowPayloadLayoutReader, _mptHostWindowContentHandler, old =>
            {
                var updatedKeyList = new List<KeyValuePair<UiKey, UiKey>>(old.ContainedComponentKeys.Length);
                foreach (var key in old.ContainedComponentKeys)
                {
                    var updatedKey = key;
                    if (areaIdUpdateMapping.TryGetValue(key, out var newLayout))
                    {
                        updatedKey = newLayout.ComponentKey;
                    }

                    updatedKeyList.Add(new KeyValuePair<UiKey, UiKey>(key, updatedKey));
                }

                return new CompositeContentLayoutContainerV2(old.OriginalLayout, updatedKeyList.ToArray());
            });
        }

        /// <summary>
        /// Rewrites one layer of nested state. The window's ComponentLayout JSON holds a
        /// PayloadState with a ContentStateContainer, which in turn holds the content state to
        /// change. That content state is read with one handler, transformed, and written with
        /// another handler, which allows a format change. It is then rewrapped with the untouched
        /// ParameterState and set back into the window JSON. A read failure logs and returns the
        /// original layout; write and serialization errors are not caught here.
        /// </summary>
        private MissionControlComponentLayout UpdateWindowContentState<TOldContentState, TNewContentState>(
            MissionControlComponentLayout windowLayout,
            IStateHandler<TOldContentState> windowContentStateReader,
            IStateHandler<TNewContentState> windowContentStateWriter,
            Func<TOldContentState, TNewContentState> contentStateUpdater)
        {
            if (!TryReadState<ContentStateContainer>(windowLayout, _windowContentStateHandler, l => l.PayloadState, out var containerData))
            {
                Logger.WarnFormat("Window state can not be read {0}", windowLayout.AmbassadorComponent.FactoryKey);

                return windowLayout;
            }

            // The selector ignores its argument and returns the ContentState read above;
            // TryReadState still deserializes the window JSON again, and any failure is logged
            // like the first read.
            if (!TryReadState<TOldContentState>(windowLayout, windowContentStateReader, l => containerData.ContentState, out var contentState))
            {
                Logger.WarnFormat("Window content state can not be read {0}", windowLayout.AmbassadorComponent.FactoryKey);

                return windowLayout;
            }

            // Some of these readers require asynchronous method, but until the correct dignity IoC is in place, the state handlers need to remain synchronous.
            var newContentState = new ContentStateContainer(windowContentStateWriter.WriteAsync(contentStateUpdater(contentState)).Result, containerData.ParameterState);

            // TryReadState keeps its parsed UiComponentLayout to itself, so the window JSON is
            // parsed again here before the new payload is set into it.
            var windowUiLayout = _jsonSerializer.DeserializeFromString<UiComponentLayout>(windowLayout.AmbassadorComponent.ComponentLayout);
            windowUiLayout = windowUiLayout.Create(_windowContentStateHandler.WriteAsync(newContentState).Result);
            var newWindowLayout = _jsonSerializer.SerializeToString(windowUiLayout);

            return windowLayout.Create(windowLayout.AmbassadorComponent.Create(newWindowLayout));
        }

        /// <summary>
        /// Deserializes the component's ComponentLayout JSON, picks one StateData from it with
        /// stateSelector and reads it with stateReader, blocking on the result. Any exception,
        /// whether from parsing, selection or the reader, is logged as a warning and turned into
        /// false with state set to default. Callers therefore treat an unreadable component the
        /// same as an invalid one.
        /// </summary>
        private bool TryReadState<T>(MissionControlComponentLayout layout, IStateHandler<T> stateReader, Func<UiComponentLayout, StateData> stateSelector, out T state)
        {
            try
            {
                var appLayout = _jsonSerializer.DeserializeFromString<UiComponentLayout>(layout.AmbassadorComponent.ComponentLayout);

                // Some of these readers require asynchronous method, but until the correct dignity IoC is in place, the state handlers need to remain synchronous.
                state = stateReader.ReadAsync(stateSelector(appLayout)).Result;

                return true;
            }
            catch (Exception e)
            {
                Logger.Warn($"Error reading component layout {layout.ApplicationInstanceId} {layout.EntryPointId} {layout.EntryPointLaunchId}", e);

                state = default;

                return false;
            }
        }

        /// <summary>
        /// Holds two views of one parse: the per-instance component dictionaries, which are what
        /// gets returned, and the forest of kept window root nodes per instance. Removals touch
        /// only the dictionaries, so a node can still sit in the forest after its layout was
        /// removed.
        /// </summary>
        private class LayoutDataContainer
        {
            private readonly LayoutNormalizer _owner;
            /// <summary>
            /// Maps application instance id to component key to layout; an inner dictionary is
            /// dropped as soon as it becomes empty.
            /// </summary>
            private readonly Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>> _appInstanceIdToComponents;
            private readonly string _inProcApplicationInstanceId;
            /// <summary>
            /// Maps application instance id to window root key to node, holding only the Desktop
            /// and WorkArea roots that ProcessWindowComponent accepted. An entry is added for each
            /// instance id present at parse time, even when none of its roots were kept.
            /// </summary>
            private readonly Dictionary<string, Dictionary<UiKey, IMissionControlLayoutNode>> _appInstanceIdToLayoutForest = new Dictionary<string, Dictionary<UiKey, IMissionControlLayoutNode>>();

            private LayoutDataContainer(LayoutNormalizer owner, Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>> appInstanceIdToComponents, string inProcApplicationInstanceId)
            {
                _owner = owner;
                _appInstanceIdToComponents = appInstanceIdToComponents;
                _inProcApplicationInstanceId = inProcApplicationInstanceId;
            }

            /// <summary>
            /// Builds the container in one pass: it groups the layouts, turns each instance's
            /// layouts into node trees, and keeps only the roots that ProcessWindowComponent
            /// accepts, keyed by the root's component key.
            /// </summary>
            public static LayoutDataContainer Parse(LayoutNormalizer owner, IEnumerable<MissionControlComponentLayout> layout, IStateHandler<WindowLayout> windowLayoutReader, string inProcApplicationInstanceId)
            {
                var appInstanceIdToComponents = SplitComponentsByAppInstance(layout);

                // Counts layouts after grouping, so input entries that share an instance id and a
                // component key are counted once.
                Logger.InfoFormat("Normalizing {0} component layouts", appInstanceIdToComponents.Sum(x => x.Value.Count));

                var layoutData = new LayoutDataContainer(owner, appInstanceIdToComponents, inProcApplicationInstanceId);

                // The ToArray snapshot lets ProcessWindowComponent remove whole instance entries
                // from the dictionary while this loop runs.
                foreach (var levelLayout in appInstanceIdToComponents.ToArray())
                {
                    var componentHierarchy = new Dictionary<UiKey, IMissionControlLayoutNode>();

                    foreach (var node in levelLayout.Value.Values.GetComponentHierarchy())
                    {
                        if (layoutData.ProcessWindowComponent(node, windowLayoutReader))
                        {
                            componentHierarchy.Add(node.Layout.AmbassadorComponent.ComponentKey, node);
                        }
                    }

                    layoutData._appInstanceIdToLayoutForest.Add(levelLayout.Key, componentHierarchy);
                }

                return layoutData;
            }

            /// <summary>
            /// Both lookups must hit; a missing instance or a missing key gives false with a null
            /// layout.
            /// </summary>
            public bool TryGetComponentLayout(string appInstanceId, UiKey componentKey, out MissionControlComponentLayout componentLayout)
            {
                componentLayout = null;
                return _appInstanceIdToComponents.TryGetValue(appInstanceId, out var components) && components.TryGetValue(componentKey, out componentLayout);
            }

            /// <summary>
            /// Looks only at kept window roots, so a key that names a removed component or a
            /// non-window component gives false.
            /// </summary>
            public bool TryGeWindowLayoutNode(string appInstanceId, UiKey componentKey, out IMissionControlLayoutNode componentLayout)
            {
                componentLayout = null;
                return _appInstanceIdToLayoutForest.TryGetValue(appInstanceId, out var components) && components.TryGetValue(componentKey, out componentLayout);
            }

            public MissionControlComponentLayout[] GetResultingLayout()
            {
                return _appInstanceIdToComponents.SelectMany(x => x.Value.Values).ToArray();
            }

            /// <summary>
            /// Replaces a layout by its instance id and component key; the outer indexer requires
            /// that the instance entry still exists.
            /// </summary>
            public void UpdateState(MissionControlComponentLayout layout, MissionControlComponentLayout newLayout)
            {
                _appInstanceIdToComponents[layout.ApplicationInstanceId][layout.AmbassadorComponent.ComponentKey] = newLayout;
            }

            /// <summary>
            /// Removes the node and all its descendants in pre-order; keys that were already
            /// removed are ignored.
            /// </summary>
            public void RemoveNodeTreeFromLayout(IMissionControlLayoutNode node)
            {
                foreach (var childNode in EnumerateNode(node))
                {
                    RemoveElementFromLayout(childNode.Layout);
                }
            }
 
            public void RemoveElementFromLayout(MissionControlComponentLayout item)
            {
                if (!_appInstanceIdToComponents.TryGetValue(item.ApplicationInstanceId, out var components))
                {
                    return;
                }

                components.Remove(item.AmbassadorComponent.ComponentKey);

                // Dropping the empty instance entry keeps GetResultingLayout and later lookups
                // from seeing instances that have no components.
                if (components.Count == 0)
                {
                    _appInstanceIdToComponents.Remove(item.ApplicationInstanceId);
                }
            }

            /// <summary>
            /// Windows of this process's own instance are the host windows; when none were kept,
            /// cleanup has nothing to walk.
            /// </summary>
            public IEnumerable<IMissionControlLayoutNode> GetHostWindowNodes()
            {
                if (!_appInstanceIdToLayoutForest.TryGetValue(_inProcApplicationInstanceId, out var forest))
                {
                    return Enumerable.Empty<IMissionControlLayoutNode>();
                }

                return forest.Values;
            }

            /// <summary>
            /// Every kept window root of any other instance counts as a remote window; the query is
            /// lazy and reads the forest when it is enumerated.
            /// </summary>
            public IEnumerable<IMissionControlLayoutNode> GetAmbassadorRemoteWindowNodes()
            {
                return _appInstanceIdToLayoutForest
                    .Where(x => x.Key != _inProcApplicationInstanceId)
                    .SelectMany(x => x.Value.Values);
            }

            /// <summary>
            /// Lazy depth-first pre-order walk: the node comes first, then each child's subtree in
            /// order, so Take(n) stops the walk after n nodes.
            /// </summary>
            private static IEnumerable<IMissionControlLayoutNode> EnumerateNode(IMissionControlLayoutNode node)
            {
                yield return node;

                foreach (var child in node.Children)
                {
                    foreach (var childNode in EnumerateNode(child))
                    {
                        yield return childNode;
                    }
                }
            }

            /// <summary>
            /// Groups by ApplicationInstanceId and then by ComponentKey; when two layouts share
            /// both, the later one replaces the earlier one.
            /// </summary>
            private static Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>> SplitComponentsByAppInstance(IEnumerable<MissionControlComponentLayout> layout)
            {
                return layout.Aggregate(new Dictionary<string, Dictionary<UiKey, MissionControlComponentLayout>>(), (appInstanceToComponents, element) =>
                {
                    if (!appInstanceToComponents.TryGetValue(element.ApplicationInstanceId, out var components))
                    {
                        components = new Dictionary<UiKey, MissionControlComponentLayout>();
                        appInstanceToComponents.Add(element.ApplicationInstanceId, components);
                    }

                    components[element.AmbassadorComponent.ComponentKey] = element;

                    return appInstanceToComponents;
                });
            }

            /// <summary>
            /// Decides whether a root goes into the window forest, returning true to keep it. Roots
            /// with an unknown region are removed from the layout. Status bar and menu roots stay
            /// in the layout but are not windows, so they return false. A Desktop or WorkArea root
            /// is removed when it has no children or its WindowLayout can't be read.
            /// </summary>
            private bool ProcessWindowComponent(IMissionControlLayoutNode rootNode, IStateHandler<WindowLayout> windowLayoutReader)
            {
                var rootRegion = rootNode.Layout.AmbassadorComponent.RegionKey;

                if (!WellKnownRootKeys.Contains(rootRegion))
                {
                    this.RemoveNodeTreeFromLayout(rootNode);
                    return false;
                }

                if (rootRegion != DesktopRegionBuilder.Key && rootRegion != WorkAreaRegionBuilder.Key)
                {
                    return false;
                }

                // Up to three nodes are enough to tell apart a childless root (1), a root with
                // exactly one descendant (2) and any larger tree (3).
                var hierarchy = EnumerateNode(rootNode)
                    .Select(x => x.Layout)
                    .Take(3)
                    .ToArray();

                if (hierarchy.Length == 1)
                {
                    this.RemoveNodeTreeFromLayout(rootNode);
                    return false;
                }

                if (!_owner.TryReadState(rootNode.Layout, windowLayoutReader, l => l.ComponentContainerState, out WindowLayout windowState))
                {
                    this.RemoveNodeTreeFromLayout(rootNode);
                    return false;
                }

                // With ShouldSkipSplashOnRestore set, only a root with exactly one descendant is
                // kept. For example, a window holding one tab (2 nodes) survives, while a window
                // holding a pane with a tab (3 or more nodes) is removed.
                if (windowState.ShouldSkipSplashOnRestore)
                {
                    if (hierarchy.Length == 2)
                    {
                        // Layout with single window is an ok state when all applications are shut down and the restoration window is skipped.
                        // This layout should be preserved, and applications in the layout started at the next startup.
                        return true;
                    }

                    this.RemoveNodeTreeFromLayout(rootNode);
                    return false;
                }

                // Windows of this process and of other processes all go into the forest; those of
                // other processes are later checked against host tabs as remote windows.
                return true;
            }
        }

        /// <summary>
        /// Walks the host windows to prune tabs that show no existing remote component, and
        /// records, per remote instance id, the component keys still shown by a host tab.
        /// CleanupHostNodes must run before HasTabForRemoteWindow, which answers only from that
        /// record.
        /// </summary>
        private class HostWindowInspector
        {
            private readonly LayoutNormalizer _owner;
            private readonly LayoutDataContainer _layoutDataContainer;

            /// <summary>
            /// Maps remote instance id to the component keys of remote tabs that still have a host
            /// tab; filled in by RemoveNode.
            /// </summary>
            private readonly Dictionary<string, HashSet<UiKey>> _ambassadorComponents = new Dictionary<string, HashSet<UiKey>>();

            public HostWindowInspector(LayoutNormalizer owner, LayoutDataContainer layoutDataContainer)
            {
                _owner = owner;
                _layoutDataContainer = layoutDataContainer;
            }

            /// <summary>
            /// When the window root itself was removed there is nothing left to update; otherwise
            /// its stored list of contained keys is filtered to drop every removed tab and
            /// container key.
            /// </summary>
            public void CleanupHostNodes()
            {
                foreach (var windowNode in _layoutDataContainer.GetHostWindowNodes())
                {
                    var removedNodes = new HashSet<UiKey>();
                    var result = RemoveNode(windowNode, removedNodes);
                    if (!result && removedNodes.Count > 0)
                    {
                        UpdateContainedWindowComponents(windowNode.Layout, removedNodes);
                    }
                }
            }

            /// <summary>
            /// A remote window's tab counts as hosted only when both its instance id and its
            /// component key were recorded during cleanup.
            /// </summary>
            public bool HasTabForRemoteWindow(MissionControlComponentLayout remoteWindowTabLayout)
            {
                if (!_ambassadorComponents.TryGetValue(remoteWindowTabLayout.ApplicationInstanceId, out var components) || !components.Contains(remoteWindowTabLayout.AmbassadorComponent.ComponentKey))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Rewrites the window's first-format content state, keeping the surviving keys in
            /// their order, and stores the new layout in the container. On any error the window
            /// layout is left as it was and the error is logged.
            /// </summary>
            private void UpdateContainedWindowComponents(MissionControlComponentLayout windowLayout, HashSet<UiKey> removedNodes)
            {
                try
                {
                    var newLayout = _owner.UpdateWindowContentState(
                        windowLayout,
                        _owner._windowPayloadLayoutReader,
                        _owner._windowPayloadLayoutReader,
                        oldState =>
                        {
                            var updatedKeyList = new List<UiKey>();
                            foreach (var key in oldState.ContainedComponentKeys)
                            {
                                if (!removedNodes.Contains(key))
                                {
                                    updatedKeyList.Add(key);
                                }
                            }

                            return new CompositeContentLayoutContainer(oldState.OriginalLayout, updatedKeyList.ToArray());
                        });

                    _layoutDataContainer.UpdateState(windowLayout, newLayout);
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Error updating component layout {0} {1} {2}", e, windowLayout.ApplicationInstanceId, windowLayout.EntryPointId, windowLayout.EntryPointLaunchId);
                }
            }

            /// <summary>
            /// Returns true when the node was removed. A leaf is a host tab: it is removed when no
            /// remote layout is found for it, and otherwise it is kept and its remote component is
            /// recorded. An inner node is removed only when every child was removed, so empty
            /// containers are pruned bottom-up. For children [removed, kept], the node stays and
            /// returns false.
            /// </summary>
            private bool RemoveNode(IMissionControlLayoutNode node, HashSet<UiKey> removedNodes)
            {
                if (node.IsLeaf)
                {
                    if (!TryGetRemoteLayoutForTab(node, out var remoteLayout))
                    {
                        RemoveNodeFromLayout(node, removedNodes);

                        return true;
                    }

                    if (!_ambassadorComponents.TryGetValue(remoteLayout.ApplicationInstanceId, out var components))
                    {
                        components = new HashSet<UiKey>();
                        _ambassadorComponents.Add(remoteLayout.ApplicationInstanceId, components);
                    }

                    components.Add(remoteLayout.AmbassadorComponent.ComponentKey);

                    return false;
                }

                // Set when any child survives; every child is still visited after that, so all
                // dead tabs below this node are removed.
                var result = false;
                foreach (IMissionControlLayoutNode childNode in node.Children)
                {
                    if (!RemoveNode(childNode, removedNodes))
                    {
                        result = true;
                    }
                }

                if (!result)
                {
                    RemoveNodeFromLayout(node, removedNodes);

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reads the tab's PayloadState as the remote component layout it shows, then looks for
            /// that component among the parsed layouts. If it is not there, the tab's RegionKey is
            /// looked up as a kept window root in that instance, and that window's single child is
            /// used instead. If neither exists, the tab has no counterpart.
            /// </summary>
            private bool TryGetRemoteLayoutForTab(IMissionControlLayoutNode tabNode, out MissionControlComponentLayout remoteTabComponentLayout)
            {
                remoteTabComponentLayout = null;

                if (!this._owner.TryReadState(tabNode.Layout, _owner._tabLayoutReader, l => l.PayloadState, out MissionControlComponentLayout tabLayout))
                {
                    return false;
                }

                if (!_layoutDataContainer.TryGetComponentLayout(tabLayout.ApplicationInstanceId, tabLayout.AmbassadorComponent.ComponentKey, out remoteTabComponentLayout))
                {
                    // Read missing layout from the window.
                    if (!_layoutDataContainer.TryGeWindowLayoutNode(tabLayout.ApplicationInstanceId, tabLayout.AmbassadorComponent.RegionKey, out IMissionControlLayoutNode windowLayout))
                    {
                        Logger.WarnFormat(
                            "Host tab without remote counterpart was found. Remote component {1} ({2}) doesn't exist in layout. Entry point {3} ({4})",
                            tabLayout.ApplicationInstanceId,
                            tabLayout.AmbassadorComponent.ComponentKey,
                            tabLayout.AmbassadorComponent.FactoryKey,
                            tabLayout.EntryPointId,
                            tabLayout.EntryPointLaunchId);

                        return false;
                    }

                    // Single expects the window to hold exactly one child and throws otherwise.
                    remoteTabComponentLayout = windowLayout.Children.Single().Layout;

                    return true;
                }

                return true;
            }

            /// <summary>
            /// Records the key for containers as well as tabs, so the window's content list loses
            /// both the tab and any container that was emptied.
            /// </summary>
            private void RemoveNodeFromLayout(IMissionControlLayoutNode node, HashSet<UiKey> removedNodes)
            {
                _layoutDataContainer.RemoveElementFromLayout(node.Layout);
                removedNodes.Add(node.Layout.AmbassadorComponent.ComponentKey);
            }
        }
    }
}
