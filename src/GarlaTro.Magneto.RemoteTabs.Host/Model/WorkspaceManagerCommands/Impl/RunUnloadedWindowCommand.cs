/*
 * Brings a saved, unloaded window back to running on request. Execute fetches the window's stored
 * description from the remote client service through an asynchronous Begin/End pair. It marks that
 * window as active and loaded, then records it in the active workspace context under the shared
 * lock and refreshes the workspace menu. Next it claims the window's title in the title registry,
 * coercing it to a new title when the saved one cannot be claimed. Last, it opens the window and
 * reports the ready window back to the client service. The title claim is deleted again if opening
 * does not complete.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
#endregion

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class RunUnloadedWindowCommand : IRunUnloadedWindowCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RunUnloadedWindowCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskScheduler _backgroundTaskScheduler;
        /// <summary>
        /// Built once from the background scheduler in the constructor and used only to wrap the
        /// Begin/End call in a Task.
        /// </summary>
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly ILogContextProvider _logContextProvider;

        public RunUnloadedWindowCommand(
            IWorkspaceClientService workspaceClientService,
            TaskScheduler backgroundTaskScheduler,
            IWindowsTitleRegistry windowsTitleRegistry,
            ILogContextProvider logContextProvider)
        {
            _workspaceClientService = workspaceClientService;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _windowsTitleRegistry = windowsTitleRegistry;
            _backgroundTaskFactory = new TaskFactory(backgroundTaskScheduler);
            _logContextProvider = logContextProvider;
        }

        public Task Execute(IWorkspaceManagerState state, UiKey windowId)
        {
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(RunUnloadedWindowCommand));
            Logger.InfoFormat("RunUnloadedWindow: {0}", windowId);
            return GetWindowToRun(windowId)
                .ContinueWith(
                    t =>
                    {
                        WindowDto unloadedWindow;

                        try
                        {
                            // Reading Result rethrows a failed remote lookup; the failure is
                            // logged as a warning and the window is left untouched.
                            unloadedWindow = t.Result;
                        }
                        catch (Exception e)
                        {
                            Logger.WarnFormat("Error while getting unloaded window info for [windowId: {0}]", e, windowId);
                            return;
                        }

                        // A lookup that completes with null means the service has no such window;
                        // nothing is updated or opened.
                        if (unloadedWindow is null)
                        {
                            Logger.WarnFormat("Unloaded window info was not found for [windowId: {0}]", windowId);
                            return;
                        }

                        // The saved copy in the workspace context must describe the window as
                        // running, so the flags are reset before UpdateSavedWindows sees it.
                        unloadedWindow = PrepareWindowFromRunningContext(unloadedWindow);

                        lock (state.GetWorkspaceContextSyncRoot())
                        {
                            var activeWorkspaceContext = state.GetActiveWorkspaceContext();
                            // Wraps the single window in a one-element sequence because
                            // UpdateSavedWindows takes a collection.
                            activeWorkspaceContext.UpdateSavedWindows(Enumerable.Repeat(unloadedWindow, 1));
                            activeWorkspaceContext.RefreshWorkspaceMenu();
                        }
                        try
                        {
                            Logger.InfoFormat("Opening unloaded window: {0}", unloadedWindow.WindowId);

                            // When the saved title is already in use as running,
                            // CoerceAndSetRunning registers a replacement. That title is written
                            // back to the DTO, so the opened window and the registry agree.
                            if (!_windowsTitleRegistry.TrySetRunning(unloadedWindow.WindowId, unloadedWindow.Title))
                            {
                                var newTitle = _windowsTitleRegistry.CoerceAndSetRunning(unloadedWindow.WindowId, unloadedWindow.Title);
                                Logger.WarnFormat(
                                    "Cannot register saved title '{0}' as running for window '{1}'. " +
                                    "Falling back with coercion. New title is '{2}'",
                                    unloadedWindow.Title,
                                    unloadedWindow.WindowId,
                                    newTitle);

                                unloadedWindow.Title = newTitle;
                            }

                            // The window goes only into RunningWindows, with an empty saved list,
                            // so just this one window is opened as running.
                            var openWindowRequest = new OpenWindowsRequest
                            {
                                RunningWindows = new[] { unloadedWindow },
                                SavedWindows = Enumerable.Empty<WindowDto>()
                            };

                            // This continuation is not returned from the lambda, so the task from
                            // Execute can complete before the window has finished opening.
                            state.OpenWindowsInternal(openWindowRequest).ContinueWith(
                                openUnloadedWindowTask =>
                                {
                                    // Any status other than RanToCompletion, whether faulted or
                                    // cancelled, removes the running-title registration made
                                    // above, so the title is not left claimed by a window that
                                    // never opened.
                                    if (openUnloadedWindowTask.Status != TaskStatus.RanToCompletion)
                                    {
                                        Logger.Error("Opening unloaded window", openUnloadedWindowTask.Exception);
                                        _windowsTitleRegistry.DeleteRunning(unloadedWindow.WindowId);
                                        return;
                                    }

                                    var windowReadyDto = openUnloadedWindowTask.Result;

                                    _workspaceClientService.WindowsReady(windowReadyDto);
                                },
                                _backgroundTaskScheduler);
                        }
                        catch (Exception e)
                        {
                            Logger.Error("Loading unloaded window", e);
                            throw;
                        }
                    },
                    _backgroundTaskScheduler)
                .ContinueWith(_ => loggingScope.Dispose());
        }

        /// <summary>
        /// Changes the passed instance in place and returns that same instance: it becomes active
        /// and loaded, with no unload timestamp.
        /// </summary>
        private static WindowDto PrepareWindowFromRunningContext(WindowDto unloadedWindow)
        {
            unloadedWindow.IsActive = true;
            unloadedWindow.IsUnloaded = false;
            unloadedWindow.UnloadedOnEpochTimestamp = null;
            return unloadedWindow;
        }

        private Task<WindowDto> GetWindowToRun(UiKey windowId)
        {
            return _backgroundTaskFactory.FromAsync<UiKey, WindowDto>(
                _workspaceClientService.BeginGetWindowToRunAsync,
                _workspaceClientService.EndGetWindowToRunAsync,
                windowId,
                null);
        }
    }
}
