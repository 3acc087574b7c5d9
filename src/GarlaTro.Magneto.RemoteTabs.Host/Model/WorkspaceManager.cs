/*
 * Coordinates the host's single active workspace. It records which running windows and tabs belong
 * to that workspace, routes window, tab and layout-service events to commands in a workspace
 * commands registry, and forwards state changes to a workspace client service. Requests arrive as
 * events from the remote views controller, the layout service (through the nested
 * LayoutServiceConsumer adapter), the close-all and tab-close handlers and the what's-new
 * consumer, and most handlers just run a registry command with this manager as its state object.
 * The context's window and tab sets are guarded by one lock, and the set of windows already
 * cleared to close is guarded by another. Long operations disable layout actions until they
 * finish, and open requests that arrive during a workspace unload are re-run after it completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.Magneto.UI;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.Magneto.UI.Windows.TabContainer;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

#pragma warning disable 67

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Implements the public manager API and IWorkspaceManagerState. Commands receive this instance
    /// and call back into it through GetActiveWorkspaceContext, GetWorkspaceContextSyncRoot, the
    /// unload registration methods and the window-unload marks.
    /// </summary>
    internal sealed class WorkspaceManager : IWorkspaceManager, IWorkspaceManagerState, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceManager>();
        private readonly IWindowsWatcher _windowsWatcher;
        private readonly IUiRepository _uiRepository;
        private readonly IRemoteViewsController _remoteViewsController;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly ICloseAllWindowsConsumer _closeAllWindowsConsumer;
        private readonly IManagedComponentsBag _managedComponentsBag;
        /// <summary>
        /// Used for work on windows themselves: sizing adopted windows, force-closing unknown ones,
        /// activating opened windows and, through its Scheduler, delivering rename callbacks.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Runs continuations, client notifications and menu refreshes. RunOnThread also uses it,
        /// so event handlers return quickly while their forwarding runs later.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IWorkspaceCommandsRegistry _workspaceCommandsRegistry;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IRibbonWindowRequestConsumer _ribbonWindowRequestConsumer;
        private readonly IWhatsNewConsumer _whatsNewConsumer;
        private readonly ITabCloseUserRequestHandler _tabCloseUserRequestHandler;
        /// <summary>
        /// Ids of windows already in a save-and-close or unload flow.
        /// OnBeforeWindowComponentClosing lets these close instead of intercepting them again.
        /// Guarded by _saveAndCloseWindowAccess, not _workspacesAccess.
        /// </summary>
        private readonly HashSet<UiKey> _windowsRequestedToBeSavedOrClosed = new HashSet<UiKey>();
        /// <summary>
        /// When false, windows and tabs that appear without having been opened through this manager
        /// are closed instead of being adopted into the workspace.
        /// </summary>
        private readonly bool _isLegacyWindowOpenSupported;
        private readonly LayoutServiceConsumer _layoutServiceConsumer;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        /// <summary>
        /// When true, the close-all interception is not installed, and window closes are never
        /// turned into the save-and-close confirmation flow.
        /// </summary>
        private readonly bool _isSecondaryAccount;
        private readonly IVisualUtilities _visualUtilities;

        private readonly ILayoutsTitleRegistry _layoutsTitleRegistry;
        /// <summary>
        /// Name given to the workspace context when GetOrAddDefaultWorkspaceNoLock creates it.
        /// </summary>
        private readonly string _defaultWorkspaceName;

        /// <summary>
        /// Counter read only through GetNextVersion. Each drop-in or drop-out command gets the next
        /// value.
        /// </summary>
        private long _trackedToolbarWorkspaceVersion;
        /// <summary>
        /// The only workspace context. It is null until GetOrAddDefaultWorkspaceNoLock first
        /// creates it, and it is read and changed under _workspacesAccess everywhere except
        /// GetActiveWorkspaceContext.
        /// </summary>
        private WorkspaceContext _activeWorkspaceContext;
        /// <summary>
        /// Non-null while a workspace unload is registered. OpenWindowsInternal and
        /// InitContextIfNotInitialized check it under the lock and defer themselves until its
        /// Unloaded task completes.
        /// </summary>
        private UnloadingWorkspaceOperation _workspaceUnloadingOperation;
        /// <summary>
        /// Guards _activeWorkspaceContext and its running window and tab sets.
        /// GetWorkspaceContextSyncRoot hands this object to commands so they lock the same monitor.
        /// </summary>
        private readonly object _workspacesAccess = new object();
        /// <summary>
        /// Kept separate from _workspacesAccess. No method in this class holds both at once;
        /// StopTrackingWindow releases this lock before queuing the work that takes the other.
        /// </summary>
        private readonly object _saveAndCloseWindowAccess = new object();

        public WorkspaceManager(IWindowsWatcher windowsWatcher, IUiRepository uiRepository, 
            IRemoteViewsController remoteViewsController,
            IFlyoutFactory flyoutFactory,
            ICloseAllWindowsConsumer closeAllWindowsConsumer, 
            IManagedComponentsBag managedComponentsBag,
            IWindowTitlePostfixProvider windowTitlePostfixProvider,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler, IWorkspaceCommandsRegistry workspaceCommandsRegistry, 
            IWorkspaceClientService workspaceClientService, 
            IRibbonWindowRequestConsumer ribbonWindowRequestConsumer, 
            ILayoutServiceConsumer layoutServiceConsumer, 
            IWhatsNewConsumer whatsNewConsumer,
            ITabCloseUserRequestHandler tabCloseUserRequestHandler,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            IWindowsTitleRegistry windowsTitleRegistry,
            IVisualUtilities visualUtilities,
            bool isSecondaryAccount,
            bool isLegacyWindowOpenSupported,
            ILayoutsTitleRegistry layoutsTitleRegistry)
        {
            Guard.ArgumentIsNotNull(windowsWatcher, nameof(windowsWatcher));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(remoteViewsController, nameof(remoteViewsController));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            Guard.ArgumentIsNotNull(flyoutFactory, nameof(flyoutFactory));
            Guard.ArgumentIsNotNull(closeAllWindowsConsumer, nameof(closeAllWindowsConsumer));
            Guard.ArgumentIsNotNull(managedComponentsBag, nameof(managedComponentsBag));
            Guard.ArgumentIsNotNull(windowTitlePostfixProvider, nameof(windowTitlePostfixProvider));
            Guard.ArgumentIsNotNull(workspaceCommandsRegistry, nameof(workspaceCommandsRegistry));
            Guard.ArgumentIsNotNull(workspaceClientService, nameof(workspaceClientService));
            Guard.ArgumentIsNotNull(layoutServiceConsumer, nameof(layoutServiceConsumer));
            Guard.ArgumentIsNotNull(tabCloseUserRequestHandler, nameof(tabCloseUserRequestHandler));
            Guard.ArgumentIsNotNull(workspaceLayoutProvider, nameof(workspaceLayoutProvider));
            Guard.ArgumentIsNotNull(windowsTitleRegistry, nameof(windowsTitleRegistry));
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));
            Guard.ArgumentIsNotNull(layoutsTitleRegistry, nameof(layoutsTitleRegistry));
            _windowsWatcher = windowsWatcher;
            _uiRepository = uiRepository;
            _remoteViewsController = remoteViewsController;
            _flyoutFactory = flyoutFactory;
            _closeAllWindowsConsumer = closeAllWindowsConsumer;
            _managedComponentsBag = managedComponentsBag;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _workspaceCommandsRegistry = workspaceCommandsRegistry;
            _workspaceClientService = workspaceClientService;
            _ribbonWindowRequestConsumer = ribbonWindowRequestConsumer;
            _whatsNewConsumer = whatsNewConsumer;
            _tabCloseUserRequestHandler = tabCloseUserRequestHandler;
            _isLegacyWindowOpenSupported = isLegacyWindowOpenSupported;
            _layoutsTitleRegistry = layoutsTitleRegistry;

            _visualUtilities = visualUtilities;
            _windowsTitleRegistry = windowsTitleRegistry;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _isSecondaryAccount = isSecondaryAccount;

            // The registry is enabled here, before any handler below can register or coerce
            // running window titles through it.
            _windowsTitleRegistry.EnableRegistry();

            // AppSettings returns null for a missing key, so the null-coalescing fallback supplies
            // the built-in default name.
            _defaultWorkspaceName = System.Configuration.ConfigurationManager.AppSettings["magneto.workspaces.defaultWorkspaceName"] ?? "Autobahn";

            // Supplies the suffix shown in a window title. A window tracked by the active context
            // gets that context's postfix, and any other window gets an empty string.
            // GetWindowWorkspace takes the lock itself, so this callback needs no extra locking on
            // whatever thread calls it.
            windowTitlePostfixProvider.Provider = window =>
            {
                IUiComponent component = _windowsWatcher.GetComponent(window);
                WorkspaceContext workspaceContext = GetWindowWorkspace(component.ComponentKey);
                if (workspaceContext != null)
                {
                    Logger.InfoFormat("Querying window: {0} for workspace postfix, workspace found: {1}", window.Title, workspaceContext.WorkspaceName);
                    return workspaceContext.GetWindowPostfix(component.ComponentKey);
                }

                Logger.InfoFormat("Querying window: {0} for workspace postfix, workspace not found", window.Title);
                return string.Empty;
            };
            // Each remote-view subscription here has a matching removal in Dispose. Keep the two
            // lists in step when adding a handler.
            _remoteViewsController.NewAreaBound += OnNewAreaBoundBackwardCompatibility;
            _remoteViewsController.ActivateUnknownWindow += OnActivateUnknownWindow;
            _remoteViewsController.RemoveWindowRequested += OnRunningWindowRemoveRequestedBackwardCompatibility;
            _remoteViewsController.CloseWindowRequested += OnWindowCloseRequested;
            _remoteViewsController.SaveAndCloseWindowRequested += OnSaveAndCloseWindowRequested;
            _remoteViewsController.SaveAndCloseWorkspaceRequested += OnSaveAndCloseWorkspaceRequested;
            _remoteViewsController.CloseWorkspaceWithoutSavingRequested += OnCloseWorkspaceWithoutSavingRequested;
            _remoteViewsController.SaveWorkspaceRequested += OnSaveWorkspaceRequested;
            _remoteViewsController.ExitWorkspaceWithConfirmationRequested += OnExitWorkspaceWithConfirmationRequested;
            _remoteViewsController.CloseAllViewsRequested += OnCloseAllRequested;

            // The adapter takes its callbacks by position. Several share a delegate type: rename
            // and save-as are both Action<UiKey, UiKey?>, and save window, pin, unpin and history
            // are all Action<UiKey>. A swapped argument would still compile, so keep the order
            // aligned with the adapter's constructor.
            _layoutServiceConsumer = new LayoutServiceConsumer(layoutServiceConsumer, remoteViewsController,
                                                               OnRunningWindowRemoveRequested,
                                                               OnSavedWindowRemoveRequested,
                                                               OnSaveWindowRequested,
                                                               parentWindow => { OnRevertToSavedLayoutRequested(parentWindow); },
                                                               ShareRunningLayout,
                                                               OnShareTabRequested,
                                                               SetLayoutChoice,
                                                               OnWindowRenameRequested,
                                                               PinWindow,
                                                               UnpinWindow,
                                                               RequestLayoutSwitch,
                                                               OnLayoutDeleteRequested,
                                                               RequestLayoutRename,
                                                               RequestLayoutSaveAs,
                                                               RequestLayoutHistory,
                                                               uiRepository);

            if (!isSecondaryAccount)
            {
                // Decides, window by window, whether the global close-all may close a window
                // directly. True lets it close and false leaves it to the workspace flow. Windows
                // that are not closing-protocol controllers, or are already closed, always pass.
                // Any other window passes only when no workspace tracks it.
                _closeAllWindowsConsumer.StartCloseAllActionIntercepting(window =>
                {
                    var closeHandlingWindow = window as IClosingProtocolController;
                    if (closeHandlingWindow == null || closeHandlingWindow.IsClosed)
                    {
                        return true;
                    }

                    IUiComponent component = _windowsWatcher.GetComponent(window);
                    // Monitor locks are reentrant, so taking _workspacesAccess here and again
                    // inside GetWindowWorkspace on the same thread does not block.
                    lock (_workspacesAccess)
                    {
                        return GetWindowWorkspace(component.ComponentKey) == null;
                    }
                });
            }
            _closeAllWindowsConsumer.CloseAll += OnCloseAllRequested;
            _ribbonWindowRequestConsumer.ShowRibbonWindowRequested += OnShowRibbonWindowRequestRequested;
            _tabCloseUserRequestHandler.CloseByUserRequested += TabOnCloseByUserRequested;
            _tabCloseUserRequestHandler.CloseAllOtherTabsByUserRequested += TabOnCloseAllOtherTabsByUserRequested;
            _whatsNewConsumer.ListRequest += OnWhatsNewListRequested;
            _whatsNewConsumer.MarkAsReadRequest += OnMarkWhatsNewAsReadRequested;
            _whatsNewConsumer.OpenWhatsNewArticleRequest += OnOpenWhatsNewArticleRequest;
            _whatsNewConsumer.ImageRequest += OnWhatsNewImageRequested;
            _whatsNewConsumer.FeatureUsageRaiseRequest += OnFeatureUsageRaiseRequest;
            _whatsNewConsumer.FeatureUsageRaiseRequests += OnFeatureUsageRaiseRequests;
            // Layout actions start enabled. WrapInWorkspaceActionsAwareScope switches them off for
            // the length of each wrapped operation and back on when it ends.
            _layoutServiceConsumer.SetLayoutActionsEnabled(true);
        }

        /// <summary>
        /// Handles a tab bound without going through this manager. Under the lock it decides
        /// whether the host window is unknown, adding it to the default context at once if so, and
        /// whether the tab is unknown. UI work happens after the lock is released. With legacy
        /// support the window or tab is adopted and watched. Without it, an unknown window is
        /// force-closed once loaded, and an unknown tab in a known window is closed through its
        /// closing controller.
        /// </summary>
        private void OnNewAreaBoundBackwardCompatibility(IRemoteViewControllerSet remoteAreaDescription)
        {
            var tabId = remoteAreaDescription.UiComponent.ComponentKey;
            IWindow window = remoteAreaDescription.ResolveWindow();
            IUiComponent windowComponent = _windowsWatcher.GetComponent(window);
            bool isWindowUnknown = false;
            bool isTabUnknown;
            bool shouldRegisterWindowTitle = false;
            lock (_workspacesAccess)
            {
                WorkspaceContext ownerWorkspaceContext = GetWindowWorkspace(windowComponent.ComponentKey);
                if (ownerWorkspaceContext == null)
                {   
                    isWindowUnknown = true;
                    Logger.InfoFormat("Window {0} without workspace is opened. Adding to default one", windowComponent.ComponentKey);
                    ownerWorkspaceContext = GetOrAddDefaultWorkspaceNoLock();
                    // Read before the Add, because once the key is added the set would always
                    // contain it.
                    shouldRegisterWindowTitle = !ownerWorkspaceContext.RunningWindowIds.Contains(windowComponent.ComponentKey);
                    ownerWorkspaceContext.RunningWindowIds.Add(windowComponent.ComponentKey);
                }
                isTabUnknown = !ownerWorkspaceContext.RunningTabIds.Contains(tabId);
            }

            if (isWindowUnknown)
            {
                if (_isLegacyWindowOpenSupported)
                {
                    Logger.Info("Legacy window open supported, adding unknown window to layout");

                    // Sizing goes through the UI task factory and is not awaited, so tracking
                    // below proceeds without waiting for it.
                    _uiTaskFactory.StartNew(() =>
                    {
                        window.Width = 600;
                        window.Height = 800;
                    });

                    StartListenToWindowEvents(windowComponent);
                    // When the window is destroyed, its handlers are detached and
                    // StopTrackingWindow drops it from the context and the running title registry.
                    windowComponent.WhenDestroyed(w =>
                    {
                        StopListenToWindowEvents(w);
                        StopTrackingWindow(w);
                    });
                    WatchTabMovingBetweenWindows(tabId);
                    if (shouldRegisterWindowTitle)
                    {
                        RegisterWindowTitle(windowComponent);
                    }
                    // Makes sure the context exists, deferring behind a pending unload if there is
                    // one. The returned task is not awaited here.
                    InitContextIfNotInitialized();
                    return;
                }
                Logger.Warn("Legacy window open is not supported, closing window");
                // Closing waits until the window is loaded. The one-shot Closed handler detaches
                // itself first, then removes both the window and the tab from the active context
                // under the lock and refreshes the menu.
                _uiTaskFactory.StartNew(() => window.WhenLoaded(_ =>
                {
                    EventHandler closed = null;
                    closed = (w, args) =>
                    {
                        window.Closed -= closed;
                        lock (_workspacesAccess)
                        {
                            _activeWorkspaceContext.RunningWindowIds.Remove(windowComponent.ComponentKey);
                            _activeWorkspaceContext.RunningTabIds.Remove(tabId);
                            _activeWorkspaceContext.RefreshWorkspaceMenu();
                        }
                    };
                    window.Closed += closed;
                    try
                    {
                        // Exceptions from the force close are logged as warnings and swallowed, so
                        // the UI task does not fault.
                        ForceWindowClose(windowComponent.ComponentKey);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn("Exception on closing legacy window", e);
                    }
                }));
            }
            else if (isTabUnknown)
            {
                if (_isLegacyWindowOpenSupported)
                {
                    Logger.Info("Legacy window open supported, adding unknown tab to layout");
                    Logger.InfoFormat("Tab {0} without workspace is opened. Adding to default one", tabId);
                    WatchTabMovingBetweenWindows(tabId);
                    return;
                }
                else
                {
                    Logger.WarnFormat("Legacy window open is not supported, closing tab {0}", tabId);
                    try
                    {
                        // Guard.IsTrue throws when the tab exposes no closing controller. That
                        // lands in the catch below and is only logged, so the tab stays open.
                        Guard.IsTrue(remoteAreaDescription.UiComponent.TryGetController(out IClosingController closable), "Unable to find CloseController");
                        closable.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.WarnFormat("Unable to close legacy tab: {0}. Tab contents won't be saved into layout", e, tabId);
                    }
                }


            }
        }

        /// <summary>
        /// Makes sure the active context exists. If an unload is registered, it chains a retry
        /// after the unload's Unloaded task on the background scheduler and returns the unwrapped
        /// retry task. Otherwise it creates the context if needed and returns an already completed
        /// task.
        /// </summary>
        private Task InitContextIfNotInitialized()
        {
            Logger.Info("InitContextIfNotInitialized called instead on legacy pseudo merge request");
            lock (_workspacesAccess)
            {
                if (_workspaceUnloadingOperation != null)
                {
                    Logger.Info("There is an unloading operation pending, scheduling merge as continuation");
                    return _workspaceUnloadingOperation.Unloaded.ContinueWith(unloading =>
                    {
                        // Wait rethrows a faulted unload, so the operation is cleared and the
                        // retry runs only after a successful unload. A failed unload faults the
                        // returned task instead.
                        unloading.Wait();
                        _workspaceUnloadingOperation = null;
                        return InitContextIfNotInitialized();
                    }, _backgroundTaskScheduler).Unwrap(_backgroundTaskScheduler);
                }

                GetOrAddDefaultWorkspaceNoLock();
            }
            Logger.Info("InitContextIfNotInitialized finished on legacy pseudo merge request");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Registers the window's current title as a running title. When TrySetRunning does not
        /// accept it, CoerceAndSetRunning registers a coerced title, which is written back to the
        /// window so the shown title matches the registry. Windows without a title component part
        /// are skipped.
        /// </summary>
        private void RegisterWindowTitle(IUiComponent windowComponent)
        {
            if (windowComponent.TryGetController(out ITitleComponentPart titleController))
            {
                if (!_windowsTitleRegistry.TrySetRunning(windowComponent.ComponentKey, titleController.Title))
                {

                    string postfixedTitle = _windowsTitleRegistry.CoerceAndSetRunning(windowComponent.ComponentKey, titleController.Title);
                    Logger.WarnFormat(
                        "Cannot register title '{0}' for window '{1}'. Registered coerced title '{2}'",
                        titleController.Title, windowComponent.ComponentKey, postfixedTitle);
                    titleController.Title = postfixedTitle;
                }
            }
        }

        /// <summary>
        /// Adapts the remote views controller's window-only event to the layout-service removal
        /// path by building RemoveWindowArgs from the window's component key.
        /// </summary>
        private void OnRunningWindowRemoveRequestedBackwardCompatibility(IWindow window)
        {
            OnRunningWindowRemoveRequested(window, new RemoveWindowArgs(_windowsWatcher.GetComponent(window).ComponentKey));
        }
        /// <summary>
        /// The caller receives the unwrapped task, so failures still fault it. A separate wrapper
        /// keeps layout actions disabled until opening ends and logs the same error.
        /// </summary>
        public Task<WindowReadyDto[]> OpenWindows(OpenWindowsRequest openWindowsRequest)
        {
            Logger.Info("Opening windows");
            Task<WindowReadyDto[]> result = OpenWindowsInternal(openWindowsRequest);
            WrapInWorkspaceActionsAwareScope(result, "opening windows");
            return result;
        }

        /// <summary>
        /// Merges the requested saved and running windows into the active context, then opens
        /// whatever running windows Merge returns. A registered unload defers the whole request,
        /// which is retried on the background scheduler once Unloaded completes. Each opened
        /// WindowDto becomes a WindowReadyDto with its window id and its tabs' area ids. If Merge
        /// returns nothing, an empty array is returned and nothing is opened.
        /// </summary>
        public Task<WindowReadyDto[]> OpenWindowsInternal(OpenWindowsRequest openWindowsRequest)
        {
            // Formatting and logging are queued on the background scheduler, so these lines may
            // appear after later log output.
            LogOpenWindowsRequest(openWindowsRequest);
            WindowDto[] runningWindowsToOpen;
            lock (_workspacesAccess)
            {
                if (_workspaceUnloadingOperation != null)
                {
                    Logger.Info("There is an unloading operation pending, scheduling merge as continuation");
                    return _workspaceUnloadingOperation.Unloaded.ContinueWith(unloading =>
                    {
                        unloading.Wait();
                        _workspaceUnloadingOperation = null;
                        return OpenWindowsInternal(openWindowsRequest);
                    }, _backgroundTaskScheduler).Unwrap(_backgroundTaskScheduler);
                }

                GetOrAddDefaultWorkspaceNoLock();
                    Logger.Info("Merging open windows request");
                    // Merge runs under the lock because it changes the context's window sets. The
                    // windows it returns are opened only after the lock is released.
                    runningWindowsToOpen = _activeWorkspaceContext.Merge(openWindowsRequest.SavedWindows,
                        openWindowsRequest.RunningWindows, openWindowsRequest.AreaAppDetails);
                    _activeWorkspaceContext.RefreshWorkspaceMenu();
            }

            // For example, if Merge returns two windows holding three tabs and one tab, the result
            // has two WindowReadyDto entries whose ReadyAreasKeys have lengths three and one.
            return runningWindowsToOpen.Any()
                ? OpenWorkspaceWindows(runningWindowsToOpen, openWindowsRequest.UseDefaultPositionStrategy,
                    openWindowsRequest.StealFocus).ContinueWith(
                    areaIdsTask => areaIdsTask.Result.Select(w => new WindowReadyDto {
                        WindowKey = w.WindowId,
                        ReadyAreasKeys = w.GetTabs().Select(t => t.AreaId).ToArray()
                    }).ToArray(), _backgroundTaskScheduler)
                : ThreadingExtensions.FromValue(new WindowReadyDto[0]);
        }

        /// <summary>
        /// Runs the exit command with its default save behaviour. The variant below passes save:
        /// false to close the workspace without saving.
        /// </summary>
        private void OnSaveAndCloseWorkspaceRequested()
        {
            _workspaceCommandsRegistry.ExitCommand.Execute(this);
        }

        private void OnCloseWorkspaceWithoutSavingRequested()
        {
            _workspaceCommandsRegistry.ExitCommand.Execute(this, save: false);
        }

        private void OnSaveWorkspaceRequested()
        {
            SaveWorkspace();
        }

        /// <summary>
        /// Passes the requesting window id and asks for shutdown, using the Shutdown dialog type.
        /// </summary>
        private void OnExitWorkspaceWithConfirmationRequested(UiKey activeWindowId)
        {
            _workspaceCommandsRegistry.ExitWorkspaceWithConfirmationCommand.Execute(this, activeWindowId, true,
                CloseLayoutDialogType.Shutdown);
        }

        /// <summary>
        /// Returns the wrapper task. Callers see the save finish together with the menu refresh,
        /// and save errors are logged there rather than propagated.
        /// </summary>
        public Task SaveWorkspace()
        {
            return WrapInWorkspaceActionsAwareScope(_workspaceCommandsRegistry.SaveCommand.Execute(this), "saving workspace");
        }

        /// <summary>
        /// A remote close request is handled as save-and-close with confirmation, not as a direct
        /// close.
        /// </summary>
        private void OnWindowCloseRequested(IWindow window)
        {
            IUiComponent component = _windowsWatcher.GetComponent(window);
            Logger.WarnFormat("Window close: {0}, requested remotely", component.ComponentKey);
            OnSaveAndCloseWindowRequested(component.ComponentKey);
            return;
        }

        /// <summary>
        /// Shared by remote requests and the before-closing interception. Both end in the
        /// close-with-confirmation command.
        /// </summary>
        private void OnSaveAndCloseWindowRequested(UiKey windowId)
        {
            _workspaceCommandsRegistry.WindowCloseWithConfirmationCommand.Execute(windowId, this);
        }

        /// <summary>
        /// Both the remote views controller and the close-all consumer route close-all into this
        /// one handler.
        /// </summary>
        private void OnCloseAllRequested()
        {
            _workspaceCommandsRegistry.CloseAllWindowsCommand.Execute(this);
        }

        private void OnShowRibbonWindowRequestRequested(NewRibbonWindowLaunchContextRequestDto request)
        {
            _workspaceCommandsRegistry.ShowRibbonWindowCommand.Execute(request);
        }

        private void OnWhatsNewListRequested(GetListArgs args)
        {
            _workspaceCommandsRegistry.GetWhatsNewListCommand.Execute(args);
        }

        private void OnMarkWhatsNewAsReadRequested(MarkAsReadArgs args)
        {
            _workspaceCommandsRegistry.MarkWhatsNewAsReadCommand.Execute(args);
        }

        private void OnWhatsNewImageRequested(LoadImageArgs args)
        {
            _workspaceCommandsRegistry.LoadWhatsNewImageCommand.Execute(args);
        }

        private void OnOpenWhatsNewArticleRequest(string articleKey)
        {
            _workspaceClientService.OpenLearnMore(articleKey);
        }

        /// <summary>
        /// Materialises the sequence once so the client service receives an array. The single-event
        /// overload reaches the same call through the params array.
        /// </summary>
        private void OnFeatureUsageRaiseRequests(IEnumerable<FeatureUsageEventDto> eventDtos)
        {
            RaiseFeatureUsageEvent(eventDtos.ToArray());
        }

        private void OnFeatureUsageRaiseRequest(FeatureUsageEventDto eventDto)
        {
            RaiseFeatureUsageEvent(eventDto);
        }

        private void RaiseFeatureUsageEvent(params FeatureUsageEventDto[] eventDtos)
        {
            _workspaceClientService.RaiseFeatureUsageEvents(eventDtos);
        }

        /// <summary>
        /// Runs without a requesting window id. RequestLayoutSwitch treats a true result from the
        /// same command as permission to load the next layout.
        /// </summary>
        public Task<bool> ExitWorkspaceWithConfirmation(bool requestShutdown)
        {
            return _workspaceCommandsRegistry.ExitWorkspaceWithConfirmationCommand.Execute(this, null, requestShutdown,
                CloseLayoutDialogType.Shutdown);
        }

        /// <summary>
        /// Looks up the owning context only to pass it to the close command. The lookup gives null
        /// when the tab is not in the active context.
        /// </summary>
        private void TabOnCloseByUserRequested(UiKey areaId)
        {
            WorkspaceContext areaOwnerWorkspaceContext = GetTabWorkspaceContext(areaId);
            _workspaceCommandsRegistry.TabCloseCommand.Execute(areaId, areaOwnerWorkspaceContext, force: false);
        }

        /// <summary>
        /// Requests a non-forced close for every running tab of the owning context except the tab
        /// that raised the request.
        /// </summary>
        private void TabOnCloseAllOtherTabsByUserRequested(UiKey areaId)
        {
            WorkspaceContext areaOwnerWorkspaceContext = GetTabWorkspaceContext(areaId);
            foreach (var tabId in areaOwnerWorkspaceContext.RunningTabIds)
            {
                if (tabId != areaId)
                {
                    _workspaceCommandsRegistry.TabCloseCommand.Execute(tabId, areaOwnerWorkspaceContext, force: false);
                }
            }
        }

        /// <summary>
        /// Starts one open-window command per DTO, then continues on the UI task factory once all
        /// have finished. It brings forward the first active window that is not minimized,
        /// activating it only when stealFocus is set, and attaches change-detection handlers to
        /// every opened component. The task yields the input DTO array. If any open failed, reading
        /// its Result throws, the returned task faults, and a separate continuation logs the error.
        /// </summary>
        private Task<WindowDto[]> OpenWorkspaceWindows(WindowDto[] windowsToOpen, bool useDefaultPositionStrategy, bool stealFocus)
        {
            if (windowsToOpen.Length == 0)
            {
                return ThreadingExtensions.FromValue(new WindowDto[0]);
            }

            Task<IUiComponent>[] windowOpenTasks = new Task<IUiComponent>[windowsToOpen.Length];
            for (var i = 0; i < windowsToOpen.Length; i++)
            {
                WindowDto window = windowsToOpen[i];
                windowOpenTasks[i] = _workspaceCommandsRegistry.OpenWindowCommand.Execute(this, window, useDefaultPositionStrategy, stealFocus);
            }

            var result = _uiTaskFactory.ContinueWhenAll(windowOpenTasks, windowTasks =>
            {
                // Results keep the order of windowsToOpen because the task array was filled by
                // index.
                IUiComponent[] components = windowTasks.Select(wct => wct.Result).ToArray();
                // If no window is both active and not minimized, nothing is brought to front or
                // activated.
                var activeWorkspaceWindow = windowsToOpen.FirstOrDefault(w => w.WindowState != WindowState.Minimized && w.IsActive);
                if (activeWorkspaceWindow != null)
                {
                    // Guard.IsTrue throws if the window to activate has no view controller, which
                    // faults the whole open.
                    Guard.IsTrue(
                        components.First(wc => wc.ComponentKey == activeWorkspaceWindow.WindowId).TryGetController(
                            out IViewController viewController), "No view controller found for window to activate");
                    viewController.BringToFront();
                    if (stealFocus)
                    {
                        viewController.Activate();
                    }
                }

                foreach (IUiComponent component in components)
                {
                    // Title and topmost change-detection handlers are attached only to windows
                    // opened through this path. They set the window's changed flag on overridden
                    // titles and on any topmost toggle.
                    StartListenChangeDetectionAwareWindowEvents(component);
                }

                Logger.Info("Windows opened");
                return windowsToOpen;
            }, TaskContinuationOptions.ExecuteSynchronously);

            result.ContinueWhenFaulted(t => Logger.Error("Error on opening workspace", t.Exception),
                new TaskFactory(_backgroundTaskScheduler));

            return result;
        }
        /// <summary>
        /// Attaches only the change-flag handlers. StopListenToWindowEvents removes them along with
        /// the general window handlers.
        /// </summary>
        private void StartListenChangeDetectionAwareWindowEvents(IUiComponent windowComponent)
        {
            Guard.IsTrue(windowComponent.TryGetController(out ISafeWindowController windowController), $"SafeWindowController is not found for windowId: {windowComponent.ComponentKey}");
            windowController.TitleSafeChanged += OnWindowTitleChanged;
            windowController.IsTopmostSafeChanged += OnIsTopmostChanged;
        }

        /// <summary>
        /// Public so commands can attach the tab title handler to tabs they create. The handler may
        /// mark the host window changed and forwards every title change to the client.
        /// </summary>
        public void StartListenTabTitleChangedEvent(IUiComponent tabComponent)
        {
            Guard.IsTrue(tabComponent.TryGetController(out ITitleController titleController));
            titleController.TitleChanged += OnTabTitleChanged;
        }

        /// <summary>
        /// The tab's app type is recorded in the active context before the command opens the tab. A
        /// null appInfo skips the registration.
        /// </summary>
        public Task<OpenNewAreaResponse> OpenNewTab(TabDto newTab, UiKey nextTo, AppInfo appInfo)
        {
            RegisterAreaAppType(newTab.AreaId, appInfo);
            return _workspaceCommandsRegistry.OpenNewTabCommand.Execute(this, newTab, nextTo);
        }

        public Task<OpenNewAreaResponse> OpenNewArea(OpenNewAreaRequest request)
        {
            Logger.InfoFormat(
                "Trying to open new area: {0}, relative to: {1}, with relative target: {2} and keeping host size={3}",
                request.Area.AreaId, request.RelativeTo, request.Target, request.KeepHostSize);
            RegisterAreaAppType(request.Area.AreaId, request.AppInfo);
            return _workspaceCommandsRegistry.OpenAreaCommand.Execute(request, this);
        }

        /// <summary>
        /// Makes sure the context exists, then opens one window without default positioning and
        /// without stealing focus. Wait in the continuation rethrows a failed open. On success the
        /// response is built from the request DTO's id and tabs, not from the built component.
        /// </summary>
        public Task<WindowReadyDto> OpenNewWindow(WindowDto windowDto)
        {
            lock (_workspacesAccess)
            {
                GetOrAddDefaultWorkspaceNoLock();
            }

            return _workspaceCommandsRegistry.OpenWindowCommand.Execute(this, windowDto, false, false)
                .ContinueWith(buildWindowTask =>
                {
                    buildWindowTask.Wait();
                    return new WindowReadyDto
                    {
                        WindowKey = windowDto.WindowId,
                        ReadyAreasKeys = windowDto.GetTabs().Select(t => t.AreaId).ToArray()
                    };
                }, _backgroundTaskScheduler);
        }

        public Task<WindowLayoutData[]> Dump()
        {
            return _workspaceCommandsRegistry.CollectRunningLayoutCommand.Execute(this);
        }

        public Task CloseWorkspace()
        {
            return _workspaceCommandsRegistry.CloseWorkspaceCommand.Execute(this);
        }

        /// <summary>
        /// Adds the window to the active context and hooks its events, and the destroy callback
        /// undoes both. _activeWorkspaceContext is dereferenced directly, so the context must
        /// already exist.
        /// </summary>
        public void WatchWorkspaceWindow(IUiComponent windowComponent)
        {
            lock (_workspacesAccess)
            {
                _activeWorkspaceContext.RunningWindowIds.Add(windowComponent.ComponentKey);
                StartListenToWindowEvents(windowComponent);
                windowComponent.WhenDestroyed(w =>
                {
                    StopListenToWindowEvents(w);
                    StopTrackingWindow(w);
                });
            }
        }

        /// <summary>
        /// Handler for title, topmost and activation changes of watched windows. It runs on the
        /// background scheduler, finds the owning context and refreshes that context's menu under
        /// the lock. A window no longer tracked is ignored.
        /// </summary>
        private void BroadcastWorkspaceMenuChanged(object sender, EventArgs e)
        {
            RunOnThread(() =>
            {
                IUiComponent component = GetUiComponent(sender);
                WorkspaceContext workspaceContext = GetWindowWorkspace(component.ComponentKey);
                if (workspaceContext != null)
                {
                    lock (_workspacesAccess)
                    {
                        workspaceContext.RefreshWorkspaceMenu();
                    }
                }
            });
        }

        /// <summary>
        /// Adds the tab to the active context and, when the UI repository resolves it, hooks its
        /// title and activation events. On destruction the tab leaves the managed components bag
        /// and its owner's tab set, the menu is refreshed, and the handlers are detached after the
        /// lock is released. A tab that does not resolve stays in the set with no listeners.
        /// </summary>
        public void WatchTabMovingBetweenWindows(UiKey tabKey)
        {
            IUiComponent tabComponent;
            lock (_workspacesAccess)
            {
                _activeWorkspaceContext.RunningTabIds.Add(tabKey);
            }

            if (_uiRepository.TryResolveController(tabKey, out tabComponent))
            {
                StartListenToTabEvents(tabComponent);
                tabComponent.WhenDestroyed(t =>
                {
                    lock (_workspacesAccess)
                    {
                        _managedComponentsBag.RemoveComponent(tabComponent.ComponentKey);
                        WorkspaceContext owner = GetTabWorkspaceContext(tabComponent.ComponentKey);
                        if (owner != null)
                            owner.RunningTabIds.Remove(tabComponent.ComponentKey);
                        _activeWorkspaceContext.RefreshWorkspaceMenu();
                    }
                    StopListenToTabEvents(tabComponent);
                });
            }
        }

        public void UpdatePinnedState(IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates)
        {
            _workspaceCommandsRegistry.UpdatePinnedStateCommand.Execute(this, updatedWindowsPinnedStates);
        }

        /// <summary>
        /// A layout id means switching to that saved layout, and null means starting a new one; the
        /// dialog type follows from that. Only when the exit command yields true is the client
        /// asked to load, using a freshly generated title for a new layout. If the command faults,
        /// reading Result throws inside the continuation and nothing is loaded.
        /// </summary>
        public void RequestLayoutSwitch(UiKey? layoutId, UiKey? parentWindowId)
        {
            var dialogType = layoutId.HasValue
                ? CloseLayoutDialogType.SwitchToAnotherLayout
                : CloseLayoutDialogType.SwitchToNewLayout;
            _workspaceCommandsRegistry.ExitWorkspaceWithConfirmationCommand.Execute(this, parentWindowId, requestShutdown: false, layoutDialogType: dialogType).ContinueWith(t =>
            {
                if (t.Result)
                {
                    if (layoutId.HasValue)
                    {
                        _workspaceClientService.LoadLayoutRequested(layoutId.Value);
                    }
                    else
                    {
                        _workspaceClientService.LoadNewLayoutRequested(_layoutsTitleRegistry.GenerateNewTitle());
                    }
                }
            }, _backgroundTaskScheduler);
        }

        /// <summary>
        /// Replaces the known layout list under the lock. Names are first made unique in the
        /// registry, which may rewrite entries of the passed dictionary, and then the context
        /// stores them and refreshes its menu.
        /// </summary>
        public void UpdateLayouts(IDictionary<UiKey, string> newLayouts)
        {
            lock (_workspacesAccess)
            {
                GetOrAddDefaultWorkspaceNoLock();
                SetLayoutNamesInRegistry(newLayouts);
                _activeWorkspaceContext.UpdateLayouts(newLayouts);
                _activeWorkspaceContext.RefreshWorkspaceMenu();
            }
        }

        /// <summary>
        /// Works in two passes. First every name the registry accepts unchanged is set; then the
        /// rejected layouts are coerced. Because accepted names are claimed first, only the
        /// conflicting layouts are renamed. A coerced name that differs from the requested one only
        /// in letter case is not written back.
        /// </summary>
        private void SetLayoutNamesInRegistry(IDictionary<UiKey, string> newLayouts)
        {
            List<UiKey> uncoercedLayouts = new List<UiKey>();
            foreach (var layoutId in newLayouts.Keys)
            {
                if (!_layoutsTitleRegistry.TrySetName(layoutId, newLayouts[layoutId]))
                {
                    uncoercedLayouts.Add(layoutId);
                }
            }

            foreach (var layoutId in uncoercedLayouts)
            {
                string previousName = newLayouts[layoutId];
                string newName = _layoutsTitleRegistry.CoerceAndSetTitle(layoutId, previousName);
                if (!string.Equals(previousName, newName, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.WarnFormat(
                        "Trying to set not unique layout name '{0}' for layout '{1}'. New name: '{2}'",
                        previousName, layoutId, newName);
                    // Writes into the caller's dictionary, so UpdateLayouts hands the coerced
                    // names to the context.
                    newLayouts[layoutId] = newName;
                }
            }
        }

        /// <summary>
        /// Coerces the name against the layout registry, makes the layout current in the context,
        /// then clears the running window title registry and the context's saved windows before
        /// refreshing the menu.
        /// </summary>
        public void SetCurrentLayout(UiKey id, string name)
        {
            lock (_workspacesAccess)
            {
                string newName = _layoutsTitleRegistry.CoerceAndSetTitle(id, name);
                if (!string.Equals(name, newName, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.WarnFormat(
                        "Trying to set not unique layout name '{0}' for layout '{1}'. New name: '{2}'",
                        name, id, newName);
                    name = newName;
                }
                _activeWorkspaceContext.SetCurrentLayout(id, name);
                _windowsTitleRegistry.Clear();
                _activeWorkspaceContext.ClearSavedWindows();
                _activeWorkspaceContext.RefreshWorkspaceMenu();
            }
        }

        /// <summary>
        /// CompleteOperation runs once the delete flow ends, whether it succeeded or faulted,
        /// because this ContinueWith has no continuation filter. A fault in that continuation is
        /// logged and ignored.
        /// </summary>
        private void OnLayoutDeleteRequested(RemoveLayoutArgs removeLayoutArgs)
        {
            RequestLayoutDelete(removeLayoutArgs.LayoutId, removeLayoutArgs.ActiveWindowId).ContinueWith(t => removeLayoutArgs.CompleteOperation()).LogAndIgnoreExceptions(Logger, "Exception on layout removing");
        }

        private void RequestLayoutHistory(UiKey layoutId)
        {
            _workspaceClientService.OpenLayoutHistory(layoutId);
        }

        /// <summary>
        /// A missing or unresolvable parent id gives a null parent window, and the command is still
        /// run.
        /// </summary>
        public Task RequestLayoutDelete(UiKey id, UiKey? parentWindowId)
        {
            IWindow parentWindow = ResolveWindow(parentWindowId);
            return _workspaceCommandsRegistry.RemoveLayoutWithConfirmationCommand.Execute(id, parentWindow, this);
        }

        public void RequestLayoutRename(UiKey id, UiKey? parentWindowId)
        {
            IWindow parentWindow = ResolveWindow(parentWindowId);

            _workspaceCommandsRegistry.RenameLayoutCommand.Execute(id, parentWindow, this).LogAndIgnoreExceptions(Logger, "Exception on layout rename");
        }

        public void RequestLayoutSaveAs(UiKey id, UiKey? parentWindowId)
        {
            IWindow parentWindow = ResolveWindow(parentWindowId);
            WrapInWorkspaceActionsAwareScope(_workspaceCommandsRegistry.SaveAsLayoutCommand.Execute(id, parentWindow, this), "SaveAs layout").LogAndIgnoreExceptions(Logger, "Exception on layout save as");
        }

        /// <summary>
        /// Returns null when no id is given or when the id does not resolve, but only an id that
        /// fails to resolve is logged.
        /// </summary>
        private IWindow ResolveWindow(UiKey? windowId)
        {
            IWindow result = null;
            if (windowId.HasValue && !_uiRepository.TryResolveController(windowId.Value, out result))
            {
                Logger.WarnFormat("Cannot find window with Id: {0}", windowId);
            }

            return result;
        }

        /// <summary>
        /// Null appInfo is ignored. Otherwise the active context is dereferenced directly, so it
        /// must already exist.
        /// </summary>
        public void RegisterAreaAppType(UiKey areaId, AppInfo appInfo)
        {
            if (appInfo != null)
            {
                lock (_workspacesAccess)
                {
                    _activeWorkspaceContext.RegisterAreaAppType(areaId, appInfo);
                    _activeWorkspaceContext.RefreshWorkspaceMenu();
                }
            }
        }

        /// <summary>
        /// Both controllers are required, and Guard.IsTrue throws if either is missing.
        /// StopListenToTabEvents removes exactly these two handlers.
        /// </summary>
        private void StartListenToTabEvents(IUiComponent tabComponent)
        {
            Guard.IsTrue(tabComponent.TryGetController(out ITitleController titleController));
            Guard.IsTrue(tabComponent.TryGetController(out IActivationController activationController));
            titleController.TitleChanged += OnTabTitleChanged;
            activationController.IsActiveChanged += OnTabIsActiveChanged;
        }
        /// <summary>
        /// Reports the tab's activation to the client on the background scheduler, together with
        /// the key of the window controller resolved through the tab component.
        /// </summary>
        private void OnTabIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            IUiComponent tabComponent = GetUiComponent(sender);
            Guard.IsTrue(tabComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowComponent), "Cannot get Window from Tab");
            RunOnThread(() => _workspaceClientService.TabActiveChanged(magnetoWindowComponent.ComponentKey, tabComponent.ComponentKey, e.NewValue));
        }

        /// <summary>
        /// An overridden tab title marks the host window changed. Every title change is forwarded
        /// to the client either way.
        /// </summary>
        private void OnTabTitleChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            IUiComponent tabComponent = GetUiComponent(sender);
            Guard.IsTrue(tabComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowController), $"MagnetoWindowComponentController controller is not found for windowId: {tabComponent.ComponentKey}");
            Guard.IsTrue(tabComponent.TryGetController(out ITitleOverrideController titleOverrideController), "ITitleOverrideController is not found for current tab");
            if (titleOverrideController.IsTitleOverriden)
            {
                magnetoWindowController.SetWindowChangedFlag(true, "tab title changed");
            }

            RunOnThread(() => _workspaceClientService.TabTitleChanged(magnetoWindowController.ComponentKey, tabComponent.ComponentKey, e.NewValue));
        }

        private void StopListenToTabEvents(IUiComponent tabComponent)
        {
            Guard.IsTrue(tabComponent.TryGetController(out ITitleController titleController));
            Guard.IsTrue(tabComponent.TryGetController(out IActivationController activationController));
            titleController.TitleChanged -= OnTabTitleChanged;
            activationController.IsActiveChanged -= OnTabIsActiveChanged;
        }

        /// <summary>
        /// Errors are handled at two levels. The extension logs faults of the returned task, and
        /// the catch logs exceptions thrown while starting the command.
        /// </summary>
        private void OnActivateUnknownWindow(UiKey windowId)
        {
            try
            {
                _workspaceCommandsRegistry.RunUnloadedWindowCommand.Execute(this, windowId).LogAndIgnoreExceptions(Logger, "Failed to handle OnActivateUnknownWindow: {0}", windowId);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("Failed to handle OnActivateUnknownWindow: {0}", e, windowId);
            }
        }

        /// <summary>
        /// Clears the window's pending-close mark at once. Then, on the background scheduler, it
        /// removes the window from its context and from the running title registry, refreshes the
        /// menu, and sends the client the re-collected running layout.
        /// </summary>
        private void StopTrackingWindow(IUiComponent window)
        {
            lock (_saveAndCloseWindowAccess)
            {
                _windowsRequestedToBeSavedOrClosed.Remove(window.ComponentKey);
            }

            RunOnThread(() =>
            {
                lock (_workspacesAccess)
                {
                    WorkspaceContext workspaceContext = GetWindowWorkspace(window.ComponentKey);
                    if (workspaceContext != null)
                    {
                        _windowsTitleRegistry.DeleteRunning(window.ComponentKey);
                        workspaceContext.RunningWindowIds.Remove(window.ComponentKey);
                        workspaceContext.RefreshWorkspaceMenu();
                    }
                }

                // Collection starts after the lock is released. If it faults, Result throws inside
                // the continuation and no layout update is sent.
                _workspaceLayoutProvider.CollectWindows(false).ContinueWith(t =>
                {
                    WindowLayoutData[] allWindows = t.Result;
                    _workspaceClientService.RunningLayoutChanged(allWindows.Select(wld => wld.WindowDto).ToArray());
                }, _backgroundTaskScheduler);
            });
        }

        /// <summary>
        /// Requires all four controllers, and Guard.IsTrue throws for any that is missing. Title,
        /// topmost and activation changes feed the menu refresh here; the changed-flag handlers
        /// come from StartListenChangeDetectionAwareWindowEvents instead.
        /// </summary>
        private void StartListenToWindowEvents(IUiComponent windowComponent)
        {
            Guard.IsTrue(windowComponent.TryGetController(out ISafeWindowController windowController), $"SafeWindowController is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IActivationController activationController), $"ActivationController is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IBeforeClosingComponentPart closingController), $"BeforeClosing controller is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowComponent),$"MagnetoWindowComponentController controller is not found for windowId: {windowComponent.ComponentKey}");
            windowController.TitleSafeChanged += BroadcastWorkspaceMenuChanged;
            windowController.IsTopmostSafeChanged += BroadcastWorkspaceMenuChanged;
            windowController.WindowStateSafeChanged += OnWindowStateSafeChanged;
            activationController.IsActiveChanged += BroadcastWorkspaceMenuChanged;
            activationController.IsActiveChanged += OnWindowIsActiveChanged;
            closingController.BeforeClosing += OnBeforeWindowComponentClosing;
            magnetoWindowComponent.WindowDroppedIn += OnWindowDropIn;
            magnetoWindowComponent.WindowDroppedOut += OnWindowDropOut;
            magnetoWindowComponent.WindowChangedStateChanged += OnWindowChangedStateChanged;
        }

        /// <summary>
        /// Any topmost toggle marks the window changed. Title changes, by contrast, count only when
        /// the title is overridden.
        /// </summary>
        private void OnIsTopmostChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            IUiComponent windowComponent = GetUiComponent(sender);
            Guard.IsTrue(windowComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowController),$"MagnetoWindowComponentController controller is not found for windowId: {windowComponent.ComponentKey}");
            magnetoWindowController.SetWindowChangedFlag(true, "window topmost changed");
        }

        /// <summary>
        /// Forwarded directly on the raising thread, unlike activation and title changes, which go
        /// through RunOnThread.
        /// </summary>
        private void OnWindowStateSafeChanged(object sender, PropertyChangedEventArgs<WindowState> e)
        {
            IUiComponent window = GetUiComponent(sender);
            _workspaceClientService.WindowStateChanged(window.ComponentKey, e.NewValue);
        }

        /// <summary>
        /// The sender is the receiving window's controller, which is marked changed. The command
        /// receives a fresh version number, the receiver's key, the dropped window's key and the
        /// moved tab ids, and the menu is refreshed afterwards.
        /// </summary>
        private void OnWindowDropIn(object sender, DropWindowEventArgs e)
        {
            var windowController = (IMagnetoWindowComponentController)sender;
            UiKey droppedWindowId = e.WindowKey;
            windowController.SetWindowChangedFlag(true, "window dropped in");

            _workspaceCommandsRegistry.WindowDropInCommand.Execute(GetNextVersion(), windowController.ComponentKey, droppedWindowId, e.MovedTabIds);
            lock (_workspacesAccess)
            {
                _activeWorkspaceContext.RefreshWorkspaceMenu();
            }
        }

        /// <summary>
        /// Handles tabs split off into a separate window. After the command runs, that window must
        /// resolve, or Guard.IsTrue throws. If the window is new to the active context it is hooked
        /// and tracked like other windows, and its title is coerced through the running title
        /// registry. Both the source window and the dropped-out window are then marked changed.
        /// </summary>
        private void OnWindowDropOut(object sender, DropWindowEventArgs e)
        {
            var windowController = (IMagnetoWindowComponentController)sender;
            UiKey droppedWindowId = e.WindowKey;
            _workspaceCommandsRegistry.WindowDropOutCommand.Execute(GetNextVersion(), windowController.ComponentKey, droppedWindowId, e.MovedTabIds);
            Guard.IsTrue(_uiRepository.TryResolveController(droppedWindowId, out IUiComponent droppedWindow), $"IUiComponent is not found for windowId: {droppedWindowId}");

            bool areAreasAttachedFromRunningWindow = false;
            lock (_workspacesAccess)
            {
                if (!_activeWorkspaceContext.RunningWindowIds.Contains(droppedWindowId))
                {
                    StartListenToWindowEvents(droppedWindow);
                    droppedWindow.WhenDestroyed(destroyedWindow =>
                    {
                        StopListenToWindowEvents(destroyedWindow);
                        StopTrackingWindow(destroyedWindow);
                    });
                    areAreasAttachedFromRunningWindow = true;
                    _activeWorkspaceContext.RunningWindowIds.Add(droppedWindowId);
                    _activeWorkspaceContext.RefreshWorkspaceMenu();
                }
            }

            // Title coercion happens outside the lock, and only for a window adopted by this call.
            if (areAreasAttachedFromRunningWindow && droppedWindow.TryGetController(out ITitleComponentPart titleControllerPart))
            {
                titleControllerPart.Title = _windowsTitleRegistry.CoerceAndSetRunning(droppedWindow.ComponentKey, titleControllerPart.Title);
            }

            windowController.SetWindowChangedFlag(true, $"window ['{droppedWindowId}'] dropped out from current window");
            if (_uiRepository.TryResolveController(droppedWindowId, out IMagnetoWindowComponentController droppedWindowController))
            {
                droppedWindowController.SetWindowChangedFlag(true, "new dropped out window");
            }
        }

        /// <summary>
        /// Each flip of a window's changed flag refreshes the owning context's menu under the lock
        /// and then the window's own title.
        /// </summary>
        private void OnWindowChangedStateChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            IMagnetoWindowComponentController windowController = (IMagnetoWindowComponentController)sender;
            WorkspaceContext ownerWorkspaceContext = GetWindowWorkspace(windowController.ComponentKey);
            Logger.InfoFormat("OnWindowChangedStateChanged raised for window ['{0}']", windowController.ComponentKey);
            lock (_workspacesAccess)
            {
                ownerWorkspaceContext.RefreshWorkspaceMenu();
            }
            windowController.RefreshTitle();
        }

        private void OnWindowIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            IUiComponent windowComponent = GetUiComponent(sender);
            RunOnThread(() => _workspaceClientService.WindowActivateChanged(windowComponent.ComponentKey, e.NewValue));
        }

        /// <summary>
        /// Mirrors OnTabTitleChanged for windows. An overridden title sets the changed flag, and
        /// the new title is forwarded to the client on the background scheduler.
        /// </summary>
        private void OnWindowTitleChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            IUiComponent windowComponent = GetUiComponent(sender);
            Guard.IsTrue(windowComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowController),$"MagnetoWindowComponentController controller is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out ITitleOverrideController titleOverrideController), "ITitleOverrideController is not found for current window");
            if (titleOverrideController.IsTitleOverriden)
            {
                magnetoWindowController.SetWindowChangedFlag(true, "window title changed");
            }
            RunOnThread(() =>
            _workspaceClientService.WindowTitleChanged(windowComponent.ComponentKey, e.NewValue));
        }

        /// <summary>
        /// Removes the general handlers from StartListenToWindowEvents and the changed-flag
        /// handlers from StartListenChangeDetectionAwareWindowEvents. For standard delegate-backed
        /// events, removing a handler that was never added does nothing, so the same call serves
        /// windows hooked through either path.
        /// </summary>
        private void StopListenToWindowEvents(IUiComponent windowComponent)
        {
            Guard.IsTrue(windowComponent.TryGetController(out ISafeWindowController windowController),$"SafeWindowController is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IActivationController activationController),$"ActivationController is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IBeforeClosingComponentPart closingController), $"BeforeClosing controller is not found for windowId: {windowComponent.ComponentKey}");
            Guard.IsTrue(windowComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowComponent), $"MagnetoWindowComponentController controller is not found for windowId: {windowComponent.ComponentKey}");
            windowController.TitleSafeChanged -= BroadcastWorkspaceMenuChanged;
            windowController.IsTopmostSafeChanged -= BroadcastWorkspaceMenuChanged;
            windowController.IsTopmostSafeChanged -= OnIsTopmostChanged;
            windowController.TitleSafeChanged -= OnWindowTitleChanged;
            windowController.WindowStateSafeChanged -= OnWindowStateSafeChanged;
            activationController.IsActiveChanged -= BroadcastWorkspaceMenuChanged;
            activationController.IsActiveChanged -= OnWindowIsActiveChanged;
            closingController.BeforeClosing -= OnBeforeWindowComponentClosing;
            magnetoWindowComponent.WindowDroppedIn -= OnWindowDropIn;
            magnetoWindowComponent.WindowDroppedOut -= OnWindowDropOut;
            magnetoWindowComponent.WindowChangedStateChanged -= OnWindowChangedStateChanged;
        }

        /// <summary>
        /// Creates the single context on first use, with the configured default name, and builds
        /// its menu once. Callers must already hold _workspacesAccess, because this method takes no
        /// lock itself.
        /// </summary>
        private WorkspaceContext GetOrAddDefaultWorkspaceNoLock()
        {
            if (_activeWorkspaceContext == null)
            {
                _activeWorkspaceContext = new WorkspaceContext(_defaultWorkspaceName, _remoteViewsController,
                    _uiRepository, _backgroundTaskScheduler, _visualUtilities);
                _activeWorkspaceContext.RefreshWorkspaceMenu();
            }

            return _activeWorkspaceContext;
        }

        /// <summary>
        /// While a flyout is open, the close is cancelled. On a secondary account, or for a window
        /// already marked through RegisterWindowToBeUnloaded, the close goes ahead. In every other
        /// case the close is cancelled and the save-and-close confirmation command starts instead.
        /// </summary>
        private void OnBeforeWindowComponentClosing(object sender, CancelEventArgs e)
        {
            var window = (IUiComponent)sender;
            if (_flyoutFactory.ActiveFlyout != null)
            {
                Logger.InfoFormat("Ignoring close window (windowId: ['{0}']) command while flyout opened", window.ComponentKey);
                e.Cancel = true;
                return;
            }
            Logger.InfoFormat("Before closing window: {0}", window.ComponentKey);
            // Example: a window on a primary account that is not yet marked gives true, so the
            // close is cancelled and the confirmation flow begins.
            bool saveAndCloseRequestHandlingRequired = !_isSecondaryAccount
                                                       && !IsWindowSaveAndCloseRequested(window.ComponentKey);
            Logger.InfoFormat("Closing will be cancelled: {0}", saveAndCloseRequestHandlingRequired);
            if (saveAndCloseRequestHandlingRequired)
            {
                OnSaveAndCloseWindowRequested(window.ComponentKey);
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        private void OnSaveWindowRequested(UiKey windowId)
        {
            SaveWindow(windowId);
        }

        /// <summary>
        /// Wrapped so layout actions stay disabled while the window is saved. Save errors are
        /// logged, not propagated through the returned task.
        /// </summary>
        public Task SaveWindow(UiKey windowId)
        {
            return WrapInWorkspaceActionsAwareScope(_workspaceCommandsRegistry.SaveWindowCommand.Execute(this, windowId), "saving window");
        }

        /// <summary>
        /// The wrapper task is not returned, so its logging is the only record of a failure.
        /// </summary>
        public void ForceDeleteWindows(UiKey[] windowIds)
        {
            WrapInWorkspaceActionsAwareScope(_workspaceCommandsRegistry.RemoveWindowsWithoutConfirmationCommand.Execute(this, windowIds), "removing windows w/o confirmation");
        }

        /// <summary>
        /// With force, the window is discarded and closed without confirmation, and layout actions
        /// are disabled meanwhile. Without it, the confirmation command runs. The catch handles
        /// only exceptions thrown while starting either command.
        /// </summary>
        public void CloseWindow(UiKey windowId, bool force)
        {
            Logger.InfoFormat("Close window requested with id: {0} and force={1}", windowId, force);
            try
            {
                if (force)
                {
                    WrapInWorkspaceActionsAwareScope(_workspaceCommandsRegistry.DiscardAndCloseWindowCommand.Execute(this, windowId), "force close window");
                }
                else
                {
                    _workspaceCommandsRegistry.WindowCloseWithConfirmationCommand.Execute(windowId, this);
                }
            }
            catch (Exception e)
            {
                Logger.WarnFormat("Close window with id: {0} failed.", e, windowId);
            }
        }

        /// <summary>
        /// The owner lookup gives null for a tab not in the active context. That null is passed on,
        /// along with force, to the close command.
        /// </summary>
        public void CloseTab(UiKey areaId, bool force)
        {
            Logger.InfoFormat("Close tab requested with id: {0} and force={1}", areaId, force);
            WorkspaceContext areaOwnerWorkspaceContext = GetTabWorkspaceContext(areaId);
            _workspaceCommandsRegistry.TabCloseCommand.Execute(areaId, areaOwnerWorkspaceContext, force);
        }

        /// <summary>
        /// Same as the user-requested variant, except that force is passed through to each tab
        /// close.
        /// </summary>
        public void CloseOtherTabs(UiKey areaId, bool force)
        {
            Logger.InfoFormat("Close Other Tabs requested for tab with id: {0} and force={1}", areaId, force);
            WorkspaceContext areaOwnerWorkspaceContext = GetTabWorkspaceContext(areaId);
            foreach (var tabId in areaOwnerWorkspaceContext.RunningTabIds)
            {
                if (tabId != areaId)
                {
                    _workspaceCommandsRegistry.TabCloseCommand.Execute(tabId, areaOwnerWorkspaceContext, force);
                }
            }
        }

        /// <summary>
        /// CompleteOperation runs once the removal command finishes, whatever its outcome, and a
        /// fault in that continuation is logged and ignored.
        /// </summary>
        private void OnRunningWindowRemoveRequested(IWindow window, RemoveWindowArgs removeWindowArgs)
        {
            _workspaceCommandsRegistry.RemoveWindowWithConfirmationCommand.Execute(window, this)
                .ContinueWith(removeTask => removeWindowArgs.CompleteOperation()).LogAndIgnoreExceptions(Logger, "Exception on window removing");
        }

        /// <summary>
        /// Completes the args once the saved-window removal finishes, whatever its outcome.
        /// </summary>
        private void OnSavedWindowRemoveRequested(RemoveWindowArgs removeWindowArgs)
        {
            _workspaceCommandsRegistry.RemoveSavedWindowCommand.Execute(this, removeWindowArgs.WindowId)
                .ContinueWith(_ => removeWindowArgs.CompleteOperation());
        }

        private Task OnRevertToSavedLayoutRequested(IWindow parentWindow)
        {
            return _workspaceCommandsRegistry.RevertToSavedLayoutCommand.Execute(parentWindow, this);
        }

        public void ShareRunningLayout(IWindow parentWindow)
        {
            Logger.Info("Calling Share Layout command");

            _workspaceCommandsRegistry.ShareLayoutCommand.ShareCurrentLayout(this, parentWindow);
        }

        /// <summary>
        /// Reverts to the saved layout with no parent window.
        /// </summary>
        public void ReloadLayout()
        {
            Logger.Info("Calling Reload Layout command");

            _workspaceCommandsRegistry.RevertToSavedLayoutCommand.Execute(null, this);
        }

        private void OnShareTabRequested(IWindow parentWindow, UiKey tabIdToShare)
        {
            Logger.Info("Calling Share Tab command");

            _workspaceCommandsRegistry.ShareLayoutCommand.ShareRunningTab(this, parentWindow, tabIdToShare);
        }

        /// <summary>
        /// An id that does not resolve to a window is logged and the request dropped.
        /// </summary>
        public void ShareWindow(UiKey windowId)
        {
            Logger.InfoFormat("Calling Share Window command for window '{0}'", windowId);
            if (!_uiRepository.TryResolveController(windowId, out IWindow windowToShare))
            {
                Logger.WarnFormat("Window sharing request for non existing window {0} received", windowId);
                return;
            }
            _workspaceCommandsRegistry.ShareLayoutCommand.ShareRunningWindow(this, windowToShare, windowId);
        }

        public void ShareSavedWindow(UiKey windowId, WindowLayoutData savedWindowLayout)
        {
            Logger.InfoFormat("Calling Share Saved Window command for window '{0}'", windowId);
            _workspaceCommandsRegistry.ShareLayoutCommand.ShareSavedWindow(windowId, savedWindowLayout);
        }

        public void ShareSavedLayout(UiKey layoutId, WindowLayoutData[] layoutWindows)
        {
            Logger.InfoFormat("Calling Share Saved Layout command for layout '{0}'", layoutId);
            _workspaceCommandsRegistry.ShareLayoutCommand.ShareSavedLayout(layoutId, layoutWindows);
        }

        /// <summary>
        /// Returns a task that completes with the chosen title, or with null when the rename is
        /// cancelled or fails, because RenameWindow maps both of those to null. The window, its
        /// title controller and its window component controller must all resolve; otherwise the
        /// task faults with InvalidOperationException. Only a non-empty title is applied to the
        /// window.
        /// </summary>
        public Task<string> RenameRunningWindow(UiKey windowId)
        {
            var tcs = new TaskCompletionSource<string>();
            if (!_uiRepository.TryResolveController(windowId, out IWindow window) ||
                !_uiRepository.TryResolveController(windowId, out ITitleController titleController) ||
                !_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController magnetoController)
                )
            {
                string message = $"Window rename request for non existing window '{windowId}' received";
                Logger.Warn(message);
                tcs.SetException(new InvalidOperationException(message));
                return tcs.Task;
            }

            var callback = new Action<string>(title =>
            {
                if (!string.IsNullOrEmpty(title))
                {
                    magnetoController.ApplyWindowTitle(title);
                }

                tcs.TrySetResult(title);
            });

            Logger.InfoFormat("Calling Rename Running Window Dialog for window '{0}'", windowId);

            RenameWindow(windowId, titleController.Title, window, callback, forceUserDialog: true, isSaved: false);

            return tcs.Task;
        }

        /// <summary>
        /// Same contract for saved windows, with the DTO looked up in the active context. On a
        /// non-empty title the DTO is marked overridden, and the context stores the updated DTO and
        /// refreshes its menu.
        /// </summary>
        public Task<string> RenameSavedWindow(UiKey windowId)
        {
            var tcs = new TaskCompletionSource<string>();
            WindowDto savedWindow;
            lock (_workspacesAccess)
            {
                savedWindow = _activeWorkspaceContext.FindSavedWindow(windowId);
            }

            if (savedWindow == null)
            {
                string message = $"Window rename request for non existing window '{windowId}' received";
                Logger.Warn(message);
                tcs.SetException(new InvalidOperationException(message));
                return tcs.Task;
            }

            var callback = new Action<string>(title =>
            {
                if (!string.IsNullOrEmpty(title))
                {
                    // The DTO is changed outside the lock and then handed back to the context
                    // under it.
                    savedWindow.Title = title;
                    savedWindow.IsTitleOverriden = true;
                    var tabs = savedWindow.GetTabs().ToArray();
                    // Example: renaming a saved window that has one tab also renames that tab and
                    // marks it overridden. With two or more tabs, the tabs keep their titles.
                    if (tabs.Length == 1)
                    {
                        TabDto tab = tabs.First();
                        tab.Title = title;
                        tab.IsTitleOverriden = true;
                    }
                    lock (_workspacesAccess)
                    {
                        _activeWorkspaceContext.UpdateSavedWindows(new[] { savedWindow });
                        _activeWorkspaceContext.RefreshWorkspaceMenu();
                    }
                }

                tcs.TrySetResult(title);
            });

            Logger.InfoFormat("Calling Rename Saved Window Dialog for window '{0}'", windowId);

            RenameWindow(windowId, savedWindow.Title, null, callback, forceUserDialog: true, isSaved: true);

            return tcs.Task;
        }

        /// <summary>
        /// Layout-service path: forceUserDialog is false, and the parent passed in is the resolved
        /// window being renamed.
        /// </summary>
        private void OnWindowRenameRequested(IWindow parentWindow, UiKey windowId, string title, Action<string> callback)
        {
            Logger.InfoFormat("Calling Rename Window command for window {0}", windowId);
            RenameWindow(windowId, title, parentWindow, callback, forceUserDialog: false, isSaved: false);
        }

        /// <summary>
        /// Runs the rename command and invokes the callback on the UI scheduler. Cancellation and
        /// failure both pass null, and success passes the command's result, so each outcome calls
        /// the callback exactly once.
        /// </summary>
        private void RenameWindow(UiKey windowId, string title, IWindow parentWindow, Action<string> callback, bool forceUserDialog, bool isSaved)
        {
            _workspaceCommandsRegistry.RenameWindowCommand.Execute(windowId, title, parentWindow, forceUserDialog, isSaved)
                .ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        Logger.WarnFormat("Window Rename request was cancelled for window {0}", windowId);
                        callback(null);
                    }
                    else if (t.Exception != null)
                    {
                        Logger.WarnFormat("Window Rename request failed for window {0}", t.Exception, windowId);
                        callback(null);
                    }
                    else
                    {
                        callback(t.Result);
                    }
                }, _uiTaskFactory.Scheduler);
        }

        /// <summary>
        /// Does nothing when the id has no force-close controller.
        /// </summary>
        public void ForceWindowClose(UiKey windowId)
        {
            if (_uiRepository.TryResolveController(windowId, out IForceCloseController forceCloseController))
            {
                forceCloseController.ForceClose();
            }
        }

        /// <summary>
        /// Returns the active context only when it tracks the window, and null otherwise, including
        /// when no context exists yet.
        /// </summary>
        public WorkspaceContext GetWindowWorkspace(UiKey windowId)
        {
            lock (_workspacesAccess)
            {
                if (_activeWorkspaceContext == null)
                {
                    return null;
                }
                return _activeWorkspaceContext.RunningWindowIds.Contains(windowId)
                    ? _activeWorkspaceContext
                    : null;
            }
        }

        /// <summary>
        /// Same lookup for tabs, against the context's running tab set.
        /// </summary>
        public WorkspaceContext GetTabWorkspaceContext(UiKey tabId)
        {
            lock (_workspacesAccess)
            {
                if (_activeWorkspaceContext == null)
                {
                    return null;
                }
                return _activeWorkspaceContext.RunningTabIds.Contains(tabId)
                    ? _activeWorkspaceContext
                    : null;
            }
        }

        /// <summary>
        /// Event senders may be windows or components; a window is mapped to its component through
        /// the windows watcher. Any other sender type throws InvalidOperationException.
        /// </summary>
        private IUiComponent GetUiComponent(object sender)
        {
            var window = sender as IWindow;
            if (window != null)
            {
                return _windowsWatcher.GetComponent(window);
            }

            var component = sender as IUiComponent;
            if (component != null)
            {
                return component;
            }

            throw new InvalidOperationException(string.Format("Event sender: {0} is neither IWindow nor IUiComponent", sender.GetType().Name));
        }

        /// <summary>
        /// Disables layout actions, re-enables them when the task finishes, logs any failure, and
        /// then refreshes the menu if a context exists. The returned continuation does not fault
        /// for a failed input task, so a caller that needs the error must keep the original task,
        /// as OpenWindows does.
        /// </summary>
        public Task WrapInWorkspaceActionsAwareScope(Task task, string actionDescription)
        {
            // Layout actions are disabled on the caller's thread before the continuation is
            // chained, so they are off even if the task has already completed.
            _layoutServiceConsumer.SetLayoutActionsEnabled(false);
            return task.ContinueWith(a =>
            {
                try
                {
                    a.Wait();
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Error during {0}", e, actionDescription);
                }
                finally
                {
                    _layoutServiceConsumer.SetLayoutActionsEnabled(true);
                }

                lock (_workspacesAccess)
                {
                    if (_activeWorkspaceContext != null)
                    {
                        _activeWorkspaceContext.RefreshWorkspaceMenu();
                    }
                }
            }, _backgroundTaskScheduler);
        }

        private void SetLayoutChoice(LayoutChoice choice)
        {
            _workspaceClientService.SetRememberedLayoutChoice(choice);
        }

        private void PinWindow(UiKey windowId)
        {
            _workspaceClientService.PinWindow(windowId);
        }

        private void UnpinWindow(UiKey windowId)
        {
            _workspaceClientService.UnpinWindow(windowId);
        }

        /// <summary>
        /// Interlocked.Increment gives each concurrent drop its own value. Starting from the
        /// field's default of zero, the first call returns 1.
        /// </summary>
        private long GetNextVersion()
        {
            return Interlocked.Increment(ref _trackedToolbarWorkspaceVersion);
        }

        /// <summary>
        /// Queues work on the background scheduler with PreferFairness and no cancellation token,
        /// so handlers on the raising thread return without waiting for the work.
        /// </summary>
        private Task RunOnThread(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.PreferFairness, _backgroundTaskScheduler);
        }

        private Task<T> RunOnThread<T>(Func<T> provider)
        {
            return Task.Factory.StartNew(provider, CancellationToken.None, TaskCreationOptions.PreferFairness, _backgroundTaskScheduler);
        }

        /// <summary>
        /// Detaches the adapter first, then every handler the constructor attached to the remote
        /// views controller, the close-all consumer, the ribbon consumer, the tab-close handler and
        /// the what's-new consumer.
        /// </summary>
        public void Dispose()
        {
            _layoutServiceConsumer.Dispose();
            _remoteViewsController.NewAreaBound -= OnNewAreaBoundBackwardCompatibility;
            _remoteViewsController.ActivateUnknownWindow -= OnActivateUnknownWindow;
            _remoteViewsController.RemoveWindowRequested -= OnRunningWindowRemoveRequestedBackwardCompatibility;
            _remoteViewsController.CloseWindowRequested -= OnWindowCloseRequested;
            _remoteViewsController.SaveAndCloseWindowRequested -= OnSaveAndCloseWindowRequested;
            _remoteViewsController.SaveAndCloseWorkspaceRequested -= OnSaveAndCloseWorkspaceRequested;
            _remoteViewsController.CloseWorkspaceWithoutSavingRequested -= OnCloseWorkspaceWithoutSavingRequested;
            _remoteViewsController.SaveWorkspaceRequested -= OnSaveWorkspaceRequested;
            _remoteViewsController.ExitWorkspaceWithConfirmationRequested -= OnExitWorkspaceWithConfirmationRequested;
            _remoteViewsController.CloseAllViewsRequested -= OnCloseAllRequested;
            _closeAllWindowsConsumer.CloseAll -= OnCloseAllRequested;
            _ribbonWindowRequestConsumer.ShowRibbonWindowRequested -= OnShowRibbonWindowRequestRequested;
            _tabCloseUserRequestHandler.CloseByUserRequested -= TabOnCloseByUserRequested;
            _tabCloseUserRequestHandler.CloseAllOtherTabsByUserRequested -= TabOnCloseAllOtherTabsByUserRequested;
            _whatsNewConsumer.ListRequest -= OnWhatsNewListRequested;
            _whatsNewConsumer.MarkAsReadRequest -= OnMarkWhatsNewAsReadRequested;
            _whatsNewConsumer.OpenWhatsNewArticleRequest -= OnOpenWhatsNewArticleRequest;
            _whatsNewConsumer.ImageRequest -= OnWhatsNewImageRequested;
            _whatsNewConsumer.FeatureUsageRaiseRequest -= OnFeatureUsageRaiseRequest;
            _whatsNewConsumer.FeatureUsageRaiseRequests -= OnFeatureUsageRaiseRequests;
        }

        /// <summary>
        /// Formats both window lists on the background scheduler. Each entry shows the title, or a
        /// placeholder when it is null, and a state where Unloaded takes precedence over Active and
        /// Inactive.
        /// </summary>
        private void LogOpenWindowsRequest(OpenWindowsRequest openWindowsRequest)
        {
            RunOnThread(() =>
            {
                string openingWindowsView = string.Join(";",
                    openWindowsRequest.RunningWindows.Select(
                        wnd => string.Format("[Window title: {0}, State: {1}]", wnd.Title ?? "<Empty>",
                            wnd.IsUnloaded ? "Unloaded" : wnd.IsActive ? "Active" : "Inactive")).ToArray());
                Logger.InfoFormat("Opening running windows requested: {0}", openingWindowsView);
                string addingToSavedWindows = string.Join(";",
                    openWindowsRequest.SavedWindows.Select(
                        wnd => string.Format("[Window title: {0}, State: {1}]", wnd.Title ?? "<Empty>",
                            wnd.IsUnloaded ? "Unloaded" : wnd.IsActive ? "Active" : "Inactive")).ToArray());
                Logger.InfoFormat("Adding to saved windows requested: {0}", addingToSavedWindows);
            });
        }

        /// <summary>
        /// Marks a window as already in a save or close flow, so OnBeforeWindowComponentClosing
        /// lets its close through. Adding an id twice has no effect, because the set holds each key
        /// once.
        /// </summary>
        public void RegisterWindowToBeUnloaded(UiKey windowId)
        {
            lock (_saveAndCloseWindowAccess)
            {
                _windowsRequestedToBeSavedOrClosed.Add(windowId);
            }
        }

        /// <summary>
        /// Removes the mark. StopTrackingWindow also clears it when the window is destroyed.
        /// </summary>
        public void UnregisterWindowToBeUnloaded(UiKey windowId)
        {
            lock (_saveAndCloseWindowAccess)
            {
                _windowsRequestedToBeSavedOrClosed.Remove(windowId);
            }
        }

        private bool IsWindowSaveAndCloseRequested(UiKey windowId)
        {
            lock (_saveAndCloseWindowAccess)
            {
                return _windowsRequestedToBeSavedOrClosed.Contains(windowId);
            }
        }

        /// <summary>
        /// Returned without taking the lock. Callers that read or change the context should lock
        /// the object from GetWorkspaceContextSyncRoot.
        /// </summary>
        public WorkspaceContext GetActiveWorkspaceContext()
        {
            return _activeWorkspaceContext;
        }

        public object GetWorkspaceContextSyncRoot()
        {
            return _workspacesAccess;
        }

        /// <summary>
        /// Registers at most one unload at a time. If one already exists, its Unloaded task is
        /// returned with operationCreated false. Otherwise a new operation is created, layout
        /// actions stay disabled until it ends, and its task is returned with operationCreated
        /// true. While it is registered, OpenWindowsInternal and InitContextIfNotInitialized wait
        /// on Unloaded.
        /// </summary>
        public Task TryRegisterUnloadingWorkspace(out bool operationCreated)
        {
            lock (_workspacesAccess)
            {
                if (_workspaceUnloadingOperation != null)
                {
                    Logger.Info("Workspace is already unloading");
                    operationCreated = false;
                    return _workspaceUnloadingOperation.Unloaded;
                }
                operationCreated = true;
                _workspaceUnloadingOperation = new UnloadingWorkspaceOperation();
                WrapInWorkspaceActionsAwareScope(_workspaceUnloadingOperation.Unloaded, "workspace unloading");
                return _workspaceUnloadingOperation.Unloaded;
            }
        }

        /// <summary>
        /// Returns null when no unload is registered.
        /// </summary>
        public Task GetWorkspaceUnloadingTask()
        {
            lock (_workspacesAccess)
            {
                return _workspaceUnloadingOperation == null ? null : _workspaceUnloadingOperation.Unloaded;
            }
        }

        /// <summary>
        /// Finishes the current operation and clears it under the lock, so requests made afterwards
        /// no longer defer. An operation must be registered when this is called.
        /// </summary>
        public void UnRegisterUnloadingWorkspace()
        {
            lock (_workspacesAccess)
            {
                _workspaceUnloadingOperation.Finish();
                _workspaceUnloadingOperation = null;
            }
        }

        /// <summary>
        /// Bulk form for a snapshot of workspace windows. Ids already present are unaffected.
        /// </summary>
        public void RegisterWindowsToBeUnloaded(IEnumerable<UiKey> workspaceWindowsSnapshot)
        {
            lock (_saveAndCloseWindowAccess)
            {
                foreach (UiKey uiKey in workspaceWindowsSnapshot)
                {
                    _windowsRequestedToBeSavedOrClosed.Add(uiKey);
                }
            }
        }

        public void UnregisterWindowsToBeUnloaded(IEnumerable<UiKey> workspaceWindowsSnapshot)
        {
            lock (_saveAndCloseWindowAccess)
            {
                foreach (UiKey uiKey in workspaceWindowsSnapshot)
                {
                    _windowsRequestedToBeSavedOrClosed.Remove(uiKey);
                }
            }
        }

        /// <summary>
        /// Adapter between the layout service and the manager. It subscribes to each of the
        /// service's request events, resolves window ids to windows where a callback needs one,
        /// logs and drops requests for unknown windows, and invokes the delegate the manager
        /// supplied. Some requests go straight to the remote views controller instead.
        /// </summary>
        private sealed class LayoutServiceConsumer : IDisposable
        {
            private readonly ILayoutServiceConsumer _layoutServiceConsumer;
            private readonly IRemoteViewsController _remoteViewsController;
            private readonly Action<IWindow, RemoveWindowArgs> _removeRunningWindowHandler;
            private readonly Action<RemoveWindowArgs> _removeSavedWindowHandler;
            private readonly Action<UiKey> _saveWindowHandler;
            private readonly Action<IWindow> _revertToSavedLayoutHandler;
            private readonly Action<IWindow> _shareLayoutHandler;
            private readonly Action<IWindow, UiKey> _shareTabHandler;
            private readonly Action<LayoutChoice> _setLayoutChoice;
            private readonly Action<IWindow, UiKey, string, Action<string>> _windowRenameRequestHandler;
            private readonly Action<UiKey> _pinWindow;
            private readonly Action<UiKey> _unpinWindow;
            private readonly Action<UiKey?, UiKey?> _switchLayout;
            private readonly Action<RemoveLayoutArgs> _removeLayout;
            private readonly Action<UiKey, UiKey?> _renameLayout;
            private readonly Action<UiKey, UiKey?> _saveAsLayout;
            private readonly Action<UiKey> _openLayoutHistory;
            private readonly IUiRepository _uiRepository;

            public LayoutServiceConsumer(ILayoutServiceConsumer layoutServiceConsumer,
                IRemoteViewsController remoteViewsController,
                Action<IWindow, RemoveWindowArgs> removeRunningWindowHandler,
                Action<RemoveWindowArgs> removeSavedWindowHandler,
                Action<UiKey> saveWindowHandler,
                Action<IWindow> revertToSavedLayoutHandler,
                Action<IWindow> shareLayoutHandler,
                Action<IWindow, UiKey> shareTabHandler,
                Action<LayoutChoice> setLayoutChoice,
                Action<IWindow, UiKey, string, Action<string>> windowRenameRequestHandler,
                Action<UiKey> pinWindow,
                Action<UiKey> unpinWindow,
                Action<UiKey?, UiKey?> switchLayout,
                Action<RemoveLayoutArgs> removeLayout,
                Action<UiKey, UiKey?> renameLayout,
                Action<UiKey, UiKey?> saveAsLayout,
                Action<UiKey> openLayoutHistory,
                IUiRepository uiRepository)
            {
                _layoutServiceConsumer = layoutServiceConsumer;
                _remoteViewsController = remoteViewsController;
                _removeRunningWindowHandler = removeRunningWindowHandler;
                _removeSavedWindowHandler = removeSavedWindowHandler;
                _saveWindowHandler = saveWindowHandler;
                _revertToSavedLayoutHandler = revertToSavedLayoutHandler;
                _shareLayoutHandler = shareLayoutHandler;
                _shareTabHandler = shareTabHandler;
                _setLayoutChoice = setLayoutChoice;
                _windowRenameRequestHandler = windowRenameRequestHandler;
                _pinWindow = pinWindow;
                _unpinWindow = unpinWindow;
                _switchLayout = switchLayout;
                _removeLayout = removeLayout;
                _renameLayout = renameLayout;
                _saveAsLayout = saveAsLayout;
                _openLayoutHistory = openLayoutHistory;
                _uiRepository = uiRepository;

                // Each subscription here has a matching removal in Dispose.
                _layoutServiceConsumer.ActivateWindowRequest += LayoutServiceConsumerOnActivateWindowRequest;
                _layoutServiceConsumer.ToggleTopmostRequest += LayoutServiceConsumerOnToggleTopmostRequest;
                _layoutServiceConsumer.SaveWindowRequest += LayoutServiceConsumerOnSaveWindowRequest;
                _layoutServiceConsumer.RemoveWindowRequest += LayoutServiceConsumerOnRemoveWindowRequest;
                _layoutServiceConsumer.SaveWorkspaceRequest += LayoutServiceConsumerOnSaveWorkspaceRequest;
                _layoutServiceConsumer.RevertToSavedLayoutRequest += LayoutServiceConsumerOnRevertToSavedLayoutRequest;
                _layoutServiceConsumer.ConfirmExitRequest += LayoutServiceConsumerOnConfirmExitRequest;
                _layoutServiceConsumer.ShareLayoutRequest += LayoutServiceConsumerOnShareLayoutRequest;
                _layoutServiceConsumer.ShareTabRequest += LayoutServiceConsumerOnShareTabRequest;
                _layoutServiceConsumer.SaveLayoutChoiceRequest += LayoutServiceConsumerOnSaveLayoutChoiceRequest;
                _layoutServiceConsumer.WindowRenameRequest += LayoutServiceConsumerOnWindowRenameRequest;
                _layoutServiceConsumer.PinWindowRequest += LayoutServiceConsumerOnPinWindowRequest;
                _layoutServiceConsumer.UnpinWindowRequest += LayoutServiceConsumerOnUnpinWindowRequest;
                _layoutServiceConsumer.CloseAllViewsRequest += LayoutServiceCloseAllViewsRequest;
                _layoutServiceConsumer.SwitchLayoutRequest += LayoutServiceSwitchLayoutRequest;
                _layoutServiceConsumer.RemoveLayoutRequest += LayoutServiceRemoveLayoutRequest;
                _layoutServiceConsumer.RenameLayoutRequest += LayoutServiceRenameLayoutRequest;
                _layoutServiceConsumer.SaveAsLayoutRequest += LayoutServiceSaveAsLayoutRequest;
                _layoutServiceConsumer.OpenLayoutHistoryRequest += LayoutServiceOpenLayoutHistoryRequest;
            }

            private void LayoutServiceConsumerOnActivateWindowRequest(UiKey windowId)
            {
                _remoteViewsController.ActivateWindow(windowId);
            }

            private void LayoutServiceConsumerOnToggleTopmostRequest(UiKey windowId)
            {
                _remoteViewsController.ToggleTopmost(windowId);
            }

            /// <summary>
            /// The request is dropped when the window no longer resolves. The callback receives
            /// only the id.
            /// </summary>
            private void LayoutServiceConsumerOnSaveWindowRequest(UiKey windowId)
            {
                if (!_uiRepository.TryResolveController(windowId, out IWindow window))
                {
                    WorkspaceManager.Logger.InfoFormat("Window save request for non existing window {0} received", windowId);
                    return;
                }
                _saveWindowHandler(windowId);
            }

            /// <summary>
            /// An id that resolves is treated as a running window, and any other id as a saved
            /// window, so one request covers both cases.
            /// </summary>
            private void LayoutServiceConsumerOnRemoveWindowRequest(RemoveWindowArgs removeWindowArgs)
            {
                if (_uiRepository.TryResolveController(removeWindowArgs.WindowId, out IWindow window))
                {
                    WorkspaceManager.Logger.InfoFormat("Window removing request for existing window {0} received", removeWindowArgs.WindowId);
                    _removeRunningWindowHandler(window, removeWindowArgs);
                }
                else
                {
                    WorkspaceManager.Logger.InfoFormat("Window removing request for non existing window {0} received, trying to remove saved window", removeWindowArgs.WindowId);
                    _removeSavedWindowHandler(removeWindowArgs);
                }
            }

            private void LayoutServiceConsumerOnSaveWorkspaceRequest()
            {
                _remoteViewsController.SaveWorkspace();
            }

            private void LayoutServiceConsumerOnRevertToSavedLayoutRequest(UiKey ownerWindowId)
            {
                if (!_uiRepository.TryResolveController(ownerWindowId, out IWindow ownerWindow))
                {
                    WorkspaceManager.Logger.InfoFormat("Window closing request for non existing window {0} received", ownerWindowId);
                    return;
                }
                _revertToSavedLayoutHandler(ownerWindow);
            }

            /// <summary>
            /// Goes through the remote views controller rather than a manager callback.
            /// </summary>
            private void LayoutServiceConsumerOnConfirmExitRequest(UiKey ownedWindowId)
            {
                _remoteViewsController.ExitWorkspaceWithConfirmation(ownedWindowId);
            }

            private void LayoutServiceConsumerOnShareLayoutRequest(UiKey windowId)
            {
                if (!_uiRepository.TryResolveController(windowId, out IWindow window))
                {
                    WorkspaceManager.Logger.InfoFormat("Layout sharing request for non existing window {0} received", windowId);
                    return;
                }
                _shareLayoutHandler(window);
            }

            private void LayoutServiceConsumerOnShareTabRequest(ShareTabArgs args)
            {
                if (!_uiRepository.TryResolveController(args.OwnerWindowKey, out IWindow window))
                {
                    WorkspaceManager.Logger.InfoFormat("Tab sharing request for non existing window {0} received", args.OwnerWindowKey);
                    return;
                }
                _shareTabHandler(window, args.TabKey);
            }

            private void LayoutServiceConsumerOnSaveLayoutChoiceRequest(LayoutChoice layoutChoice)
            {
                _setLayoutChoice(layoutChoice);
            }

            /// <summary>
            /// The callback is always answered: with null when the window is unknown, and otherwise
            /// by the rename flow, which calls it exactly once.
            /// </summary>
            private void LayoutServiceConsumerOnWindowRenameRequest(UiKey windowId, string title, Action<string> callback)
            {
                if (!_uiRepository.TryResolveController(windowId, out IWindow window))
                {
                    WorkspaceManager.Logger.WarnFormat("Window Rename request for non existing window {0} received", windowId);
                    callback(null);
                    return;
                }

                _windowRenameRequestHandler(window, windowId, title, callback);
            }

            private void LayoutServiceConsumerOnPinWindowRequest(UiKey windowId)
            {
                _pinWindow(windowId);
            }

            private void LayoutServiceConsumerOnUnpinWindowRequest(UiKey windowId)
            {
                _unpinWindow(windowId);
            }

            private void LayoutServiceCloseAllViewsRequest()
            {
                _remoteViewsController.CloseAllViews();
            }

            /// <summary>
            /// The active window id converts implicitly to the nullable id the manager's switch
            /// handler takes.
            /// </summary>
            private void LayoutServiceSwitchLayoutRequest(UiKey? layoutId, UiKey activeWindowId)
            {
                _switchLayout(layoutId, activeWindowId);
            }

            private void LayoutServiceRemoveLayoutRequest(RemoveLayoutArgs removeLayoutArgs)
            {
                _removeLayout(removeLayoutArgs);
            }

            private void LayoutServiceRenameLayoutRequest(UiKey layoutId, UiKey activeWindowId)
            {
                _renameLayout(layoutId, activeWindowId);
            }

            private void LayoutServiceSaveAsLayoutRequest(UiKey layoutId, UiKey activeWindowId)
            {
                _saveAsLayout(layoutId, activeWindowId);
            }

            private void LayoutServiceOpenLayoutHistoryRequest(UiKey layoutId)
            {
                _openLayoutHistory(layoutId);
            }

            public void Dispose()
            {
                _layoutServiceConsumer.ActivateWindowRequest -= LayoutServiceConsumerOnActivateWindowRequest;
                _layoutServiceConsumer.ToggleTopmostRequest -= LayoutServiceConsumerOnToggleTopmostRequest;
                _layoutServiceConsumer.RemoveWindowRequest -= LayoutServiceConsumerOnRemoveWindowRequest;
                _layoutServiceConsumer.SaveWindowRequest -= LayoutServiceConsumerOnSaveWindowRequest;
                _layoutServiceConsumer.SaveWorkspaceRequest -= LayoutServiceConsumerOnSaveWorkspaceRequest;
                _layoutServiceConsumer.ConfirmExitRequest -= LayoutServiceConsumerOnConfirmExitRequest;
                _layoutServiceConsumer.RevertToSavedLayoutRequest -= LayoutServiceConsumerOnRevertToSavedLayoutRequest;
                _layoutServiceConsumer.ShareLayoutRequest -= LayoutServiceConsumerOnShareLayoutRequest;
                _layoutServiceConsumer.ShareTabRequest -= LayoutServiceConsumerOnShareTabRequest;
                _layoutServiceConsumer.SaveLayoutChoiceRequest -= LayoutServiceConsumerOnSaveLayoutChoiceRequest;
                _layoutServiceConsumer.WindowRenameRequest -= LayoutServiceConsumerOnWindowRenameRequest;
                _layoutServiceConsumer.PinWindowRequest -= LayoutServiceConsumerOnPinWindowRequest;
                _layoutServiceConsumer.UnpinWindowRequest -= LayoutServiceConsumerOnUnpinWindowRequest;
                _layoutServiceConsumer.CloseAllViewsRequest -= LayoutServiceCloseAllViewsRequest;
                _layoutServiceConsumer.SwitchLayoutRequest -= LayoutServiceSwitchLayoutRequest;
                _layoutServiceConsumer.RemoveLayoutRequest -= LayoutServiceRemoveLayoutRequest;
                _layoutServiceConsumer.RenameLayoutRequest -= LayoutServiceRenameLayoutRequest;
                _layoutServiceConsumer.SaveAsLayoutRequest -= LayoutServiceSaveAsLayoutRequest;
                _layoutServiceConsumer.OpenLayoutHistoryRequest -= LayoutServiceOpenLayoutHistoryRequest;
            }

            /// <summary>
            /// Passes the flag to the layout service; WrapInWorkspaceActionsAwareScope and the
            /// manager's constructor are the callers.
            /// </summary>
            public void SetLayoutActionsEnabled(bool enabled)
            {
                _layoutServiceConsumer.SetLayoutActionsEnabled(enabled);
            }
        }
    }
}
