/*
 * Closes every running tab of a workspace except one. Execute walks the context's running tab ids,
 * resolves each tab's closing, component and window controllers, flags the window as changed, and
 * closes the tab either directly or through CloseWithConfirmation. Only a tab whose chain ends
 * without cancellation or fault is reported to the client service as closed. CloseWithConfirmation
 * asks the tab's area for a before-close confirmation and shows a per-tab flyout only when one is
 * returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Flyout;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Windows;
using System;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
  internal class CloseOtherTabsCommand : ICloseOtherTabsCommand
  { 
    private static readonly Common.Logging.ILog Logger = Common.Logging.LogManager.GetLogger<CloseOtherTabsCommand>();

    private readonly TaskScheduler _scheduler;
    private readonly IUiRepository _uiRepository;
    private readonly TaskFactory _taskFactory;
    private readonly IFlyoutFactory _flyoutFactory;
    private readonly IWorkspaceFlyoutViewModelFactory _workspaceflyoutViewModelFactory;
    private readonly IWorkspaceClientService _workspaceClientService;
    private readonly IWorkspaceAreasClosingManager _workspaceAreasClosingManager;
    private readonly ILogContextProvider _logContextProvider;

    public CloseOtherTabsCommand(
      TaskScheduler scheduler,
      IUiRepository uiRepository,
      TaskFactory taskFactory,
      IFlyoutFactory flyoutFactory,
      IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
      IWorkspaceClientService workspaceClientService,
      IWorkspaceAreasClosingManager workspaceAreasClosingManager,
      ILogContextProvider logContextProvider)
    {
      _scheduler = scheduler;
      _uiRepository = uiRepository;   
      _taskFactory = taskFactory;
      _flyoutFactory = flyoutFactory;
      _workspaceAreasClosingManager = workspaceAreasClosingManager;
      _workspaceClientService = workspaceClientService;
      _logContextProvider = logContextProvider;
      _workspaceflyoutViewModelFactory = workspaceFlyoutViewModelFactory;
    }

    public void Execute(UiKey areaId, WorkspaceContext workspaceContext, bool force)
    {
      // A null context means the workspace is unknown; nothing is closed and no scope is opened.
      if (workspaceContext == null)
      {
        Logger.InfoFormat("Closing other tabs except {0} from unknown workspace -> no further actions", areaId);
        return;
      }

      // One correlation scope is created for the whole call and handed to every tab's chain.
      IDisposable loggingScope = _logContextProvider.CreateCorrelationIdContext("CloseOtherTabsCommand", null, false);

      foreach (var tab in workspaceContext.RunningTabIds)
      {
        // The tab being kept is skipped; every other running tab is closed.
        if (tab == areaId)
          continue;

        IMagnetoWindowComponentController magnetoWindowComponentController;
        IClosingController closingController;

        // The same tab key is resolved as three controller interfaces: one for closing, one for
        // the change flag and TabClosed, one as the flyout owner.
        Guard.IsTrue(_uiRepository.TryResolveController(tab, out closingController), "Cannot find IClosingController");
        Guard.IsTrue(_uiRepository.TryResolveController(tab, out magnetoWindowComponentController), "Cannot find IMagnetoWindowComponentController");
        // The window is flagged as changed before closing starts, whether or not the user later
        // keeps the tab.
        magnetoWindowComponentController.SetWindowChangedFlag(true, $"tab ['{tab}'] closed by user");

        IWindow areaWindow;
        Guard.IsTrue(_uiRepository.TryResolveController(tab, out areaWindow), "Cannot find IWindow");

        Logger.InfoFormat("Closing other tabs except {0} from unknown workspace -> no further actions", areaId);
        // force skips the before-close round trip and any flyout.
        TaskHelper.LogAndIgnoreExceptions((force ? ForceCloseTab(closingController) : CloseWithConfirmation(tab, workspaceContext, closingController, areaWindow))
              .ContinueWith(
                tabClosedTask =>
                {
                  // A cancelled chain, as when the flyout answer is not SaveAndExit, sends no
                  // TabClosed; Wait rethrows a fault before TabClosed can run.
                  if (tabClosedTask.IsCanceled)
                    return;
                  tabClosedTask.Wait();
                  _workspaceClientService.TabClosed(magnetoWindowComponentController.ComponentKey, tab);
                }),
            Logger,
            "Error on closing tab by user").ContinueWith(_ => 
              loggingScope.Dispose());
      }
    }

    private Task ForceCloseTab(IClosingController closingController)
    {
      // Close runs on the injected scheduler rather than the caller's thread; its return value
      // becomes the task result.
      return RunOnThread(() => closingController.Close());
    }

    private Task CloseWithConfirmation(UiKey areaId, WorkspaceContext workspaceContext, IClosingController closingController, IWindow areaWindow)
    {  
      // Asks only this tab's area; an empty result closes the tab as if forced, with no flyout.
      return _workspaceAreasClosingManager.PropagateOnBeforeClose(new []{areaId}, workspaceContext.WorkspaceName)
        .ContinueWith(confirmationTask =>
          {
            var confirmation = confirmationTask.Result.FirstOrDefault();
            if (confirmation == null)
              return ForceCloseTab(closingController);

            var flyoutViewModel = _workspaceflyoutViewModelFactory.CreateTabCloseFlyout(confirmation.Title, confirmation);
            var flyout = _flyoutFactory.Create(flyoutViewModel);
            // The flyout is owned by the tab's own window.
            var flyoutResultTask = flyout.ShowAsync(areaWindow);
            return flyoutResultTask.ContinueWith(confirmationResultTask => 
              { 
                // Only SaveAndExit closes the tab, after its exit actions finish; any other answer
                // leaves the tab open and cancels the chain, so TabClosed is not reported.
                if (confirmationResultTask.Result.Equals(WorkspaceFlyoutResult.SaveAndExit))
                {
                  return _workspaceAreasClosingManager.WaitForExitActions(new[] { confirmation.AreaId })
                    .ContinueWith(t =>
                    {
                      // Close runs after the area's exit actions complete; Wait rethrows if they
                      // failed, so the tab stays open.
                      t.Wait();
                      closingController.Close();
                    },
                      _scheduler);
                }
                // An already-cancelled token yields a cancelled task, which the two Unwrap calls
                // carry out to Execute's IsCanceled check.
                return Task.FromCanceled<bool>(new CancellationToken(true));
              },
              _scheduler).Unwrap();
          },
          _taskFactory
        ).Unwrap(_scheduler);
    }

    /// <summary>
    /// Starts the delegate on _scheduler with PreferFairness and no cancellation token.
    /// </summary>
    private Task<T> RunOnThread<T>(Func<T> action)
    {
      return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.PreferFairness, _scheduler);
    }
  }
}
