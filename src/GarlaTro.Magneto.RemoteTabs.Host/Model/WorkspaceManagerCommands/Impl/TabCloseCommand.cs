/*
 * Closes one tab area, either at once or after its before-close confirmations, and then reports
 * the closed tab to the workspace client service. Execute resolves the area's closing controller,
 * window component and window from the UI repository and marks the window changed. With force it
 * queues Close on the background scheduler; otherwise it propagates before-close for the area, and
 * a flyout on the area window asks the user for a decision whenever a confirmation comes back.
 * Only a completed, uncancelled chain sends TabClosed. Execute returns without waiting, and the
 * correlation-id logging scope it opens is disposed only when the whole chain ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Logging;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    class TabCloseCommand : ITabCloseCommand
    {
        /// <summary>
        /// Scheduler on which closing, the flyout-result continuation and the post-exit close run.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IUiRepository _uiRepository;
        /// <summary>
        /// Factory on which the before-close results are examined and the flyout is created.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWorkspaceAreasClosingManager _areasClosingManager;
        private readonly ILogContextProvider _logContextProvider;
        private static readonly ILog Logger = LogManager.GetLogger<CloseAllWindowsCommand>();

        public TabCloseCommand(
            TaskScheduler backgroundTaskScheduler, 
            IUiRepository uiRepository, 
            TaskFactory uiTaskFactory, 
            IFlyoutFactory flyoutFactory, 
            IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory, 
            IWorkspaceClientService workspaceClientService, 
            IWorkspaceAreasClosingManager areasClosingManager, 
            ILogContextProvider logContextProvider)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiRepository = uiRepository;
            _uiTaskFactory = uiTaskFactory;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _workspaceClientService = workspaceClientService;
            _areasClosingManager = areasClosingManager;
            _logContextProvider = logContextProvider;
        }

        public void Execute(UiKey areaId, WorkspaceContext workspaceContext, bool force)
        {
            // Both controllers are resolved before the null-context check, so the window-changed
            // flag below is set on every path.
            Guard.IsTrue(_uiRepository.TryResolveController(areaId, out IClosingController areaClosingController), "Cannot find IClosingController");

            Guard.IsTrue(_uiRepository.TryResolveController(areaId, out IMagnetoWindowComponentController magnetoWindowComponent), "Cannot find IMagnetoWindowComponentController");
            // The flag is set before any confirmation, so it stays set even when the user later
            // keeps the tab open.
            magnetoWindowComponent.SetWindowChangedFlag(true, $"tab ['{areaId}'] closed by user");

            //when closing workspace 'as is' we cannot get workspaceContext as it was already changed to 'default' workspace
            if (workspaceContext == null)
            {
                Logger.InfoFormat("Closing tab: {0} from unknown workspace -> no further actions", areaId);
                // On this path Close runs synchronously on the calling thread, no logging scope is
                // created and TabClosed is not sent.
                areaClosingController.Close();
                return;
            }

            // Disposed only by the last continuation at the end of Execute, so it spans all the
            // asynchronous work below.
            var loggingScope = _logContextProvider.CreateCorrelationIdContext("TabCloseCommand");

            Guard.IsTrue(_uiRepository.TryResolveController(areaId, out IWindow areaWindow), "Cannot find IWindow");

            Logger.InfoFormat("Collecting confirmations for tab: {0}", areaId);
            // Force skips PropagateOnBeforeClose and the flyout entirely.
            Task mainTask = force ? ForceCloseTab(areaClosingController) : CloseWithConfirmation(areaId, workspaceContext, areaClosingController, areaWindow);
            Task closingTask = mainTask.ContinueWith(tabClosedTask =>
            {
                // A cancelled main task means the tab stayed open; returning here finishes this
                // continuation normally, so the cancellation is not logged as an error.
                if (tabClosedTask.IsCanceled)
                {
                    return;
                }
                // Wait rethrows a failed close, so TabClosed is skipped and the exception flows
                // into closingTask.
                tabClosedTask.Wait();
                _workspaceClientService.TabClosed(magnetoWindowComponent.ComponentKey, areaId);
            });
            // The scope disposal below is chained onto the task returned here rather than onto
            // closingTask.
            Task loggedTask = TaskHelper.LogAndIgnoreExceptions(closingTask, Logger, "Error on closing tab by user");

            //this additional continuation will purposely make the scope disposed 
            //only after the worker chain finished
            loggedTask.ContinueWith(_ => loggingScope.Dispose());
        }

        private Task ForceCloseTab(IClosingController areaClosingController)
        {
            // The returned task completes once Close has run on the background scheduler.
            return RunOnThread(() => areaClosingController.Close());
        }

        private Task CloseWithConfirmation(UiKey areaId, WorkspaceContext workspaceContext, IClosingController areaClosingController, IWindow areaWindow)
        {
            // The continuation returns a task of its own, giving a nested task that is flattened
            // on return.
            Task<Task> mainTask = 
                _areasClosingManager.PropagateOnBeforeClose(Enumerable.Repeat(areaId, 1), workspaceContext.WorkspaceName)
                    .ContinueWith(confirmationTask =>
                                  {
                                      // Only one area id is propagated, so only the first result
                                      // matters; null means no confirmation is needed and the area
                                      // closes at once.
                                      AreaBeforeCloseResult confirmation = confirmationTask.Result.FirstOrDefault();

                                      //If there is no confirmation window required - close the area
                                      if (confirmation == null)
                                      {
                                          return ForceCloseTab(areaClosingController);
                                      }

                                      // The flyout takes its title from the confirmation and is
                                      // shown on the area's own window.
                                      IFlyoutViewModel flyoutViewModel = _workspaceFlyoutViewModelFactory.CreateTabCloseFlyout(confirmation.Title, confirmation);
                                      return _flyoutFactory.Create(flyoutViewModel)
                                                           .ShowAsync(areaWindow)
                                                           .ContinueWith(confirmationResultTask =>
                                                                         {
                                                                             // Any result other than SaveAndExit leaves the tab
                                                                             // open.
                                                                             if (confirmationResultTask.Result.Equals(WorkspaceFlyoutResult.SaveAndExit))
                                                                             {
                                                                                 // The close waits for the exit actions of the
                                                                                 // confirmed area to finish first.
                                                                                 return _areasClosingManager.WaitForExitActions(Enumerable.Repeat(confirmation.AreaId, 1))
                                                                                                            .ContinueWith(t =>
                                                                                                             {
                                                                                                                 // Wait rethrows a failure of the exit actions, so
                                                                                                                 // Close is not called.
                                                                                                                 t.Wait();
                                                                                                                 areaClosingController.Close();
                                                                                                             }, _backgroundTaskScheduler);
                                                                             }
                                                                             // When the tab stays open this task ends cancelled,
                                                                             // so TabClosed is not sent.
                                                                             return Task.FromCanceled(new CancellationToken(true));
                                                                         }, _backgroundTaskScheduler).Unwrap();
                                  },
                                      _uiTaskFactory);
            // Execute's continuation tests IsCanceled on this returned task to decide whether to
            // send TabClosed.
            return mainTask.Unwrap(_backgroundTaskScheduler);
        }

        private Task<T> RunOnThread<T>(Func<T> provider)
        {
            // With CancellationToken.None the queued work cannot be cancelled before it starts.
            return Task.Factory.StartNew(provider, System.Threading.CancellationToken.None, TaskCreationOptions.PreferFairness, _backgroundTaskScheduler);
        }
    }
}
