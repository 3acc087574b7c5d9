/*
 * Closes every window of the active workspace after a single confirmation. Execute copies the
 * running window and tab ids under the workspace context lock and registers the windows for
 * unloading, then gets a result from AskMultiWindowConfirmation. That method collects before-close
 * confirmations from the tabs' areas and shows a flyout, which AreWindowsChanged either fills with
 * a user choice or resolves on its own when no window changed and no area responded. SaveAndExit
 * sends each still-open window through the save command, any other non-cancel answer through the
 * discard command, and Cancel undoes the unload registration. Flyout work runs on the UI task
 * factory's scheduler; closing and layout checks run on the background scheduler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Flyout;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
  internal class CloseAllWindowsCommand : ICloseAllWindowsCommand
  {
    private static readonly Common.Logging.ILog Logger = Common.Logging.LogManager.GetLogger<CloseAllWindowsCommand>();

    private readonly TaskScheduler _backgroundTaskScheduler;
    private readonly IUiRepository _uiRepository;
    /// <summary>
    /// Only its Scheduler is used here; flyout creation, showing and content updates run on it.
    /// </summary>
    private readonly TaskFactory _uiTaskFactory;
    private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
    private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
    private readonly IWorkspaceClientService _workspaceClientService;
    private readonly IFlyoutFactory _flyoutFactory;
    private readonly ISaveAndCloseWindowCommand _saveAndCloseWindowCommand;
    private readonly IDiscardAndCloseWindowCommand _discardAndCloseWindowCommand;
    private readonly IWorkspaceAreasClosingManager _areasClosingManager;
    private readonly ILogContextProvider _logContextProvider;

    public CloseAllWindowsCommand(
      TaskScheduler backgroundTaskScheduler,
      IUiRepository uiRepository,
      TaskFactory uiTaskFactory,
      IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
      IWorkspaceLayoutProvider workspaceLayoutProvider,
      IWorkspaceClientService workspaceClientService,
      IFlyoutFactory flyoutFactory,
      ISaveAndCloseWindowCommand saveAndCloseWindowCommand,
      IDiscardAndCloseWindowCommand discardAndCloseWindowCommand,
      IWorkspaceAreasClosingManager areasClosingManager,
      ILogContextProvider logContextProvider)
    {
      _backgroundTaskScheduler = backgroundTaskScheduler;
      _uiRepository = uiRepository;
      _uiTaskFactory = uiTaskFactory;
      _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
      _workspaceLayoutProvider = workspaceLayoutProvider;
      _workspaceClientService = workspaceClientService;
      _flyoutFactory = flyoutFactory;
      _saveAndCloseWindowCommand = saveAndCloseWindowCommand;
      _discardAndCloseWindowCommand = discardAndCloseWindowCommand;
      _areasClosingManager = areasClosingManager;
      _logContextProvider = logContextProvider;
    }

    public void Execute(IWorkspaceManagerState state)
    { 
      Logger.InfoFormat("Closing all windows window");
      // While any flyout is open the command does nothing: no scope is created and no window is
      // registered for unloading.
      if (_flyoutFactory.ActiveFlyout != null)
      {
        Logger.Info("Ignoring close all windows command while flyout opened");
        return;
      }

      // The scope stays open across the whole asynchronous chain and is disposed in the last
      // continuation, which runs whether the chain succeeded, failed or was cancelled.
      IDisposable loggingScope = _logContextProvider.CreateCorrelationIdContext("DiscardAndCloseWindowCommand", null, false);

      UiKey[] runningTabId;
      WorkspaceContext workspaceContext;
      UiKey[] runningWindowsSnapshot;
      // Ids are copied under the context lock so the rest of the command works on a fixed set even
      // if the context's lists change while the flyout is open.
      lock (state.GetWorkspaceContextSyncRoot())
      {
        workspaceContext = state.GetActiveWorkspaceContext();
        runningWindowsSnapshot = workspaceContext.RunningWindowIds.ToArray();
        runningTabId = workspaceContext.RunningTabIds.ToArray();
      }
      // Registered before asking; the Cancel path below unregisters this same snapshot, while a
      // confirmed close leaves it registered.
      state.RegisterWindowsToBeUnloaded(runningWindowsSnapshot);

      var workspaceName = workspaceContext.WorkspaceName;
      TaskHelper.LogAndIgnoreExceptions(AskMultiWindowConfirmation(runningWindowsSnapshot, runningTabId, workspaceName)
        .ContinueWith(confirmationTask =>
        {
          // Reading Result rethrows a fault from the confirmation chain, so no window is closed in
          // that case.
          var result = confirmationTask.Result;
          if (result.Equals(FlyoutResult.Cancel))
            return FlyoutResult.Cancel;

          // SaveAndExit picks the save command; every other non-cancel result, including the
          // DiscardAndExit set automatically when nothing changed, picks the discard command.
          IWindowCloseOperationCommand discardAndCloseCommand = result.Equals(WorkspaceFlyoutResult.SaveAndExit) ? _saveAndCloseWindowCommand : _discardAndCloseWindowCommand;
          // A window closed since the snapshot has no controller left and is not closed again.
          foreach (var windowId in runningWindowsSnapshot)
            if (_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController _))
              discardAndCloseCommand.Execute(state, windowId);

          return result;
        },
        _backgroundTaskScheduler)
        .ContinueWith(
          confirmationResultTask =>
          {
            // On Cancel the unload registration is undone; otherwise the workspace menu is
            // refreshed under the same lock that guards the context.
            if (confirmationResultTask.Result.Equals(FlyoutResult.Cancel))
            {
              state.UnregisterWindowsToBeUnloaded(runningWindowsSnapshot);
              return;
            }
            lock (state.GetWorkspaceContextSyncRoot())
              workspaceContext.RefreshWorkspaceMenu();
          }),
        Logger,
        "Failed to confirm close of {0} workspace", workspaceName)
      .ContinueWith(_ => loggingScope.Dispose());
    }

    /// <summary>
    /// Chains three steps: collect before-close confirmations from the tabs' areas, show the flyout
    /// on the UI scheduler, then wait for the confirmed areas' exit actions before returning the
    /// flyout result.
    /// </summary>
    private Task<FlyoutResult> AskMultiWindowConfirmation(UiKey[] runningWindowsSnapshot, UiKey[] runningTabsSnapshot, string workspaceName)
    {
      // Assigned in the first continuation and read by the later ones through the closure.
      AreaBeforeCloseResult[] confirmations = new AreaBeforeCloseResult[] {};
      return _areasClosingManager.PropagateOnBeforeClose(runningTabsSnapshot, workspaceName)
        .ContinueWith(confirmationsTask =>
        {
          confirmations = confirmationsTask.Result;
          // If any responding area is already closing, the chain answers Cancel without showing a
          // flyout.
          if (_areasClosingManager.AreAreasPerformClosingActions(confirmations.Select(c => c.AreaId)))
          {
            Logger.Info("Some areas are already performing closing actions, cancelling");
            return FlyoutResult.Cancel.FromValue();
          }
          Logger.InfoFormat("Showing confirmation {0}", workspaceName);
          var confirmationViewModel = _workspaceFlyoutViewModelFactory.CreateCollectingChangesOnSaveFlyout();
          IFlyout flyout = _flyoutFactory.Create(confirmationViewModel);

          var flyoutOwnerWindow = GetParentWindow(runningWindowsSnapshot);
          // The flyout is shown at once and its result task is what this continuation returns; the
          // change check below only fills it in or answers it later.
          var result = flyout.ShowAsync(flyoutOwnerWindow, onContentRenderedAction: hwnd => _workspaceClientService.RequestSetForeground(hwnd));
          // Not awaited: its continuation runs on the UI scheduler and either completes the flyout
          // or supplies its content.
          AreWindowsChanged(runningWindowsSnapshot)
            .ContinueWith(t =>
            {
              bool isChanged;
              // A cancelled or failed check counts as changed, so the user still gets the choice.
              if (t.IsCanceled)
              {
                Logger.Warn("Layout change detection cancelled for running windows");
                isChanged = true;
              }
              else if (t.Exception != null)
              {
                Logger.WarnFormat("Layout change detection failed for running windows", t.Exception);
                isChanged = true;
              }
              else isChanged = t.Result;

              // Example: no window changed and no area returned a confirmation, so the flyout
              // resolves as DiscardAndExit without a user choice.
              if (!isChanged && !confirmations.Any())
              {
                confirmationViewModel.SetFlyoutResult(WorkspaceFlyoutResult.DiscardAndExit);
                return;
              }
              var userChoiceContent = _workspaceFlyoutViewModelFactory.CreateMultiWindowCloseFlyoutContent(confirmations, isChanged, workspaceName);
              confirmationViewModel.SetUserChoiceContent(userChoiceContent);
            },
            _uiTaskFactory.Scheduler);
          return result;
        },
        _uiTaskFactory.Scheduler)
        .Unwrap(_backgroundTaskScheduler)
        .ContinueWith(confirmationResultTask =>
        {
          var confirmationResult = confirmationResultTask.Result;
          // With no confirmations there are no exit actions to wait for, so the result passes
          // straight through.
          if (confirmationResult.Equals(FlyoutResult.Cancel) || confirmations.Length == 0)
            return confirmationResult.FromValue();

          return _areasClosingManager.WaitForExitActions(confirmations.Select(action => action.AreaId))
            .ContinueWith(waitTask => 
            {
              // Wait rethrows a failed wait, which faults the returned task instead of yielding
              // the result.
              waitTask.Wait();
              return confirmationResult;
            },
            _backgroundTaskScheduler);
        },
        _backgroundTaskScheduler)
        .Unwrap(_backgroundTaskScheduler);
    }

    /// <summary>
    /// Checks the controllers' IsChanged flags first and collects full layouts for the client
    /// service only when none is set; a failed or cancelled collection counts as changed.
    /// </summary>
    private Task<bool> AreWindowsChanged(UiKey[] runningWindowsSnapshot)
    {
      bool isChanged = GetWindowsChangedState(runningWindowsSnapshot).Values.Any(changed => changed);
      if (isChanged)
        return ThreadingExtensions.TrueTask;

      return _workspaceLayoutProvider.CollectWindows(collectInnerLayouts: true)
        .ContinueWith(windowLayoutsTask =>
        {
          if (windowLayoutsTask.IsCanceled || windowLayoutsTask.Exception != null)
          {
            Logger.Error("Windows layouts collecting failed on AreWindowsChanged check");
            return ThreadingExtensions.TrueTask;
          }
          var windowLayouts = windowLayoutsTask.Result;
          var factory = new TaskFactory(_backgroundTaskScheduler);
          // Adapts the client service's Begin/End pair into a Task<bool>, with the collected
          // layouts as its one argument.
          return factory.FromAsync(_workspaceClientService.BeginCheckWindowsLayoutsIsChangedAsync, _workspaceClientService.EndCheckWindowsLayoutsIsChangedAsync, windowLayouts, state: null);
        },
        _backgroundTaskScheduler)
        .Unwrap(_backgroundTaskScheduler);
    }

    private System.Collections.Generic.Dictionary<BrariVan.Shell.Contracts.Modularity.UiKey, bool> GetWindowsChangedState(UiKey[] runningWindowIds)
    {
      var runningWindowIdsState = new System.Collections.Generic.Dictionary<UiKey, bool>();
      foreach (var windowId in runningWindowIds)
      {
        IMagnetoWindowComponentController controller;
        // A window closed since the snapshot has no controller left and nothing to save.
        if (_uiRepository.TryResolveController(windowId, out controller))
          runningWindowIdsState[windowId] = controller.IsChanged;
      } 
      
      return runningWindowIdsState;
    }

    /// <summary>
    /// Picks the flyout owner: with exactly one resolvable window, that window; with zero or
    /// several, the active one, or null if none is active. Example: three windows with the second
    /// active gives the second.
    /// </summary>
    private IWindow GetParentWindow(UiKey[] runningWindowsSnapshot)
    { 
      var windows = runningWindowsSnapshot
          .Select(windowId =>
          {
            IWindow window;
            _uiRepository.TryResolveController(windowId, out window);
            return window;
          })
          .Where(window => window != null)
          .ToArray();

      const int windowsWithWorkspacesCount = 1;
      return windows.Length != windowsWithWorkspacesCount 
        ? windows.FirstOrDefault(w => w.IsActive) 
        : windows.First();
    }
  }
}
