/*
 * Builds all tab strips of one window asynchronously. For each tabs area it creates a tab strip
 * component, keyed by the area's DockableId inside the window's region. On the background
 * scheduler it then passes that component and the area's tabs to the open-tabs command. A single
 * join turns the results into one WindowBuildContext.
 */
using System;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl {
    internal class OpenTabStripsCommand : IOpenTabStripsCommand {
        private readonly IOpenTabsCommand _openTabsCommand;

        private readonly IUiFactory<IUiComponent> _tabStripFactory;
        
        private readonly TaskScheduler _backgroundTaskScheduler;

        public OpenTabStripsCommand(
            IOpenTabsCommand openTabsCommand,
            IUiFactory<IUiComponent> tabStripFactory,
            TaskScheduler backgroundTaskScheduler) {
            _openTabsCommand = openTabsCommand;
            _tabStripFactory = tabStripFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public Task<WindowBuildContext> Execute(IWorkspaceManagerState state, IUiComponent windowComponent, 
            System.Collections.Generic.IList<TabsAreaDto> tabStrips) {

            var tabStripTasks = new Task<TabStripBuildContext>[tabStrips.Count];
            for (int i = 0; i < tabStrips.Count; i++) {
                // Declared inside the loop so each lambda captures its own strip DTO; capturing
                // tabStrips[i] directly would read the shared loop counter after the loop ended.
                TabsAreaDto tabStripClosure = tabStrips[i];
                var context = new UiFactoryComponentContext {
                    ComponentKey = tabStripClosure.DockableId,
                    RegionKey = windowComponent.ComponentKey
                };

                // ContinueWith yields a task of a task, and Unwrap flattens it so tabStripTask
                // completes only when the open-tabs command's own task completes, with its
                // TabStripBuildContext.
                Task<TabStripBuildContext> tabStripTask = _tabStripFactory
                    .CreateAsync(context)
                    .ContinueWith<Task<TabStripBuildContext>>(tabStripComponentTask => {
                        // Result rethrows a failed strip creation wrapped in an
                        // AggregateException, which faults this strip's task.
                        IUiComponent tabStripComponent = tabStripComponentTask.Result;

                        return _openTabsCommand.Execute(state, tabStripComponent, tabStripClosure.Tabs);

                    }, _backgroundTaskScheduler).Unwrap(_backgroundTaskScheduler);

                tabStripTasks[i] = tabStripTask;
            }

            // Checked after the loop, but with zero strips no task was started, so the throw
            // leaves Execute directly instead of producing a faulted task.
            if (tabStripTasks.Length == 0) {
                throw new InvalidOperationException("Window should contain at least one tab ");
            }

            // The join runs once every strip task has finished, faulted ones included; reading a
            // faulted task's Result rethrows, so one failed strip faults the whole window task.
            return Task.Factory.ContinueWhenAll(
                tabStripTasks, (tasks) => {
                    // Contexts are collected in input order, so the third strip's context sits at
                    // index 2.
                    var tabStripBuildContexts = new System.Collections.Generic.List<TabStripBuildContext>(tasks.Length);

                    foreach (Task<TabStripBuildContext> task in tasks) {
                        tabStripBuildContexts.Add(task.Result);
                    }

                    return new WindowBuildContext(
                        windowComponent, tabStripBuildContexts);

                }, TaskContinuationOptions.ExecuteSynchronously);

        }
    }
}
