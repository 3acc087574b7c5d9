/*
 * Builds one tab strip's tabs. For each tab it records the area id in the managed-components bag
 * and creates the tab view with a fresh remote view-model promise. Then, on the background
 * scheduler, it sets the title, registers the remote area with that same promise, and has the
 * workspace state watch the tab's moves and title changes. The tab tasks are joined into a
 * TabStripBuildContext that carries the active tab's activation controller. A correlation-id
 * logging scope opened at the start is disposed after that join or on the empty-list throw.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using System.Linq;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl {
    internal class OpenTabsCommand : IOpenTabsCommand {
        private readonly IManagedComponentsBag _managedComponentsBag;

        private readonly IUiFactory<IUiComponent, IRemoteViewModelPromise>
            _componentViewFactory;

        private readonly IRemoteViewsController _remoteViewsController;

        private readonly ILogContextProvider _logContextProvider;

        private readonly TaskScheduler _backgroundTaskScheduler;

        public OpenTabsCommand(
            IManagedComponentsBag managedComponentsBag,
            IUiFactory<IUiComponent, IRemoteViewModelPromise>
                componentViewFactory,
            IRemoteViewsController remoteViewsController,
            ILogContextProvider logContextProvider,
            TaskScheduler backgroundTaskScheduler) {
            _managedComponentsBag = managedComponentsBag;
            _componentViewFactory = componentViewFactory;
            _remoteViewsController = remoteViewsController;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _logContextProvider = logContextProvider;
        }

        public Task<TabStripBuildContext> Execute(
            IWorkspaceManagerState state,
            IUiComponent inTabStripUiComponent,
            IList<TabDto> tabs) {

            // The scope must be disposed on both exits: explicitly on the empty-list path,
            // otherwise in the final continuation.
            IDisposable loggingScope = _logContextProvider.CreateCorrelationIdContext("OpenTabsCommand");

            var tabTasks = new Task<TabBuildContext>[tabs.Count];
            
            for (int i = 0; i < tabs.Count; i++) {
                // A per-iteration copy, so each continuation reads its own tab rather than the
                // shared counter.
                TabDto tabClosure = tabs[i];

                // Runs synchronously, in input order, before any view exists.
                _managedComponentsBag.AddComponent(tabClosure.AreaId);
                
                var context = new UiFactoryComponentContext {
                    ComponentKey = tabClosure.AreaId,
                    RegionKey = inTabStripUiComponent.ComponentKey
                };

                // The same promise instance goes to the view factory and later into
                // RemoteAreaContext, which ties the created view to the registered remote area.
                var remoteViewModelPromise = new RemoteViewModelPromise();
                
                // Create tab component ui and configure it
                Task<TabBuildContext> tabTask = _componentViewFactory
                    .CreateAsync(
                        remoteViewModelPromise,
                        context)
                    .ContinueWith(componentViewTask =>
                        {
                            // Result rethrows a failed view creation, faulting this tab's task.
                            var tabBuildContext =
                                new TabBuildContext(componentViewTask.Result);

                            // Get title controller and set tab title
                            Guard.IsTrue(
                                tabBuildContext.TabUiComponent.TryGetController
                                    (out ITitleController titleController),
                                "Cannot find title controller for tab");

                            // Both controllers are checked before the branch below, so a tab
                            // lacking either one fails the guard even if only the other would be
                            // used.
                            Guard.IsTrue(
                                tabBuildContext.TabUiComponent.TryGetController
                                    (out ITitleOverrideController
                                        titleOverrideController),
                                "TitleOverrideController is not found");

                            // For example, IsTitleOverriden true with Title "Quotes" calls
                            // SetTitleOverride("Quotes") and leaves titleController.Title
                            // untouched.
                            if (tabClosure.IsTitleOverriden) {
                                titleOverrideController.SetTitleOverride(
                                    tabClosure.Title);
                            } else {
                                titleController.Title = tabClosure.Title;
                            }
                            
                            // Register remote area
                            _remoteViewsController.RegisterArea(
                                tabClosure.AreaId,
                                new RemoteAreaContext(remoteViewModelPromise, tabBuildContext.TabUiComponent));

                            // Watch tab moving between windows
                            state.WatchTabMovingBetweenWindows(tabClosure.AreaId);
                            
                            // Start listening tab title changes
                            state.StartListenTabTitleChangedEvent(tabBuildContext.TabUiComponent);
                            
                            // Registration and subscriptions happen before this context is
                            // returned, so the join below sees fully wired tabs.
                            return tabBuildContext;
                        }, _backgroundTaskScheduler);

                tabTasks[i] = tabTask;
            }

            // The final continuation that would dispose the scope is never created for an empty
            // list, so it is disposed here before throwing.
            if (tabTasks.Length == 0) {
                loggingScope.Dispose();
                throw new InvalidOperationException("Tab strip should contain at least one tab");
            }

            // Unite tab build contexts to tab strip
            return Task.Factory.ContinueWhenAll(
                tabTasks,
                (tasks) => {
                    // Results keep input order; reading Result of a faulted tab rethrows and
                    // faults the strip task.
                    var tabBuildContexts = new System.Collections.Generic.List<TabBuildContext>(tasks.Length);

                    foreach (Task<TabBuildContext> task in tasks) {
                        tabBuildContexts.Add(task.Result);
                    }
                    
                    // Select active tab
                    TabDto activeTab = tabs.FirstOrDefault(t => t.IsActive);
                    // Stays null when no tab is flagged active; if several are flagged,
                    // FirstOrDefault takes the earliest.
                    IActivationController activationController = null;
                    if (activeTab != null) {
                        // The built tab is found by comparing its ComponentKey with the active
                        // AreaId, the key passed in the factory context; First throws if no built
                        // tab matches.
                        Guard.IsTrue(
                            tabBuildContexts.First(
                                    tabComponent =>
                                        tabComponent.TabUiComponent.ComponentKey
                                        == activeTab.AreaId)
                                .TabUiComponent.TryGetController(
                                    out activationController),
                            "Activation controller is not found for tab");
                    }
                    
                    return new TabStripBuildContext(tabBuildContexts, activationController);
                }, TaskContinuationOptions.ExecuteSynchronously).
                ContinueWith(t => {
                    loggingScope.Dispose();
                    return t.Result;
                });
            
        }
    }
}
