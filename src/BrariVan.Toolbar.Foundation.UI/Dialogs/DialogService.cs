/*
 * Opens dialog windows, splash screens and the main window for view models, and wires each
 * window's events to its view model so that a close, hide, flash or activation started on one side
 * reaches the other. Each show path gets a window from the window factory and sets its owner,
 * size, position and taskbar visibility. It then attaches handlers, most of which detach
 * themselves once they have run. Ownership depends on _mainWindow: while none exists, a splash
 * screen becomes a temporary main window, and windows left without an owner are queued in
 * _windowsToOwn until a real main window is first activated. Loaded dialogs are kept in a
 * concurrent map and announced through two subjects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using BrariVan.Toolbar.Foundation.UI.ScreenManagement;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    [ManualRegistration]
    public class DialogService : IDialogService
    {
        private static readonly ILog Log = LogManager.GetLogger<DialogService>();
        private readonly System.Func<IWindowSettingsService> _windowSettingsServiceFactory;
        private readonly IMainThreadScheduler _mainThreadScheduler;
        private readonly IWindowFactory _windowFactory;
        private readonly IApplication _application;
        private readonly IScreenService _screenService;
        private readonly ICommandLineArguments _commandLineArguments;
        
        /// <summary>
        /// Default owner for new windows. ShowMainWindowInactive sets it, or SetTemporaryMainWindow
        /// sets it to a splash screen while it is null. It is cleared again when that window
        /// closes.
        /// </summary>
        private IWindow? _mainWindow;
        /// <summary>
        /// True while _mainWindow is a splash screen set by SetTemporaryMainWindow. While it is
        /// true, MaintainOwner queues windows in _windowsToOwn instead of scheduling ownership by
        /// the main window.
        /// </summary>
        private bool _temporaryMainWindowsOpened;
        
        /// <summary>
        /// Dialogs whose window has raised Loaded but not yet Closed, keyed by window.
        /// HandlePopupLifecycleEvents fills and empties it, and GetActiveDialogs exposes it.
        /// </summary>
        private readonly ConcurrentDictionary<IWindow, IDialogViewModel> _currentlyShownDialogs = new();

        /// <summary>
        /// Emits one pair per dialog, when its window raises Loaded.
        /// </summary>
        private readonly Subject<KeyValuePair<IWindow, IDialogViewModel>>
            _dialogShownSubject = new();
        
        /// <summary>
        /// Emits each time a loaded IFeedbackViewModel raises ViewModelUpdated, until its window
        /// closes.
        /// </summary>
        private readonly Subject<KeyValuePair<IWindow, IDialogViewModel>>
            _dialogUpdatedSubject = new();

        /// <summary>
        /// Windows that got no owner when shown. OwnMissedWindows gives them to the real main
        /// window on its first activation and then replaces the list. Closing a temporary main
        /// window replaces the list with that window's owned windows.
        /// </summary>
        private List<IWindow> _windowsToOwn = new List<IWindow>();

        /// <summary>
        /// The window settings service is taken through a factory, which is called once for each
        /// manually placed dialog.
        /// </summary>
        public DialogService(System.Func<IWindowSettingsService> windowSettingsServiceFactory, IWindowFactory windowFactory, IMainThreadScheduler mainThreadScheduler, IApplication application, IScreenService screenService, ICommandLineArguments commandLineArguments)
        {
            _windowSettingsServiceFactory = windowSettingsServiceFactory;
            _windowFactory = windowFactory;
            _mainThreadScheduler = mainThreadScheduler;
            _application = application;
            _screenService = screenService;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Main dialogs are modal and skip MaintainOwner, so they never get an owner from a window
        /// context.
        /// </summary>
        public async Task<bool?> ShowMainDialog(IDialogViewModel viewModel, CancellationToken cancellationToken = default, WindowStartupLocation? windowStartupLocation = null)
        {
            return await ShowDialog(viewModel: viewModel, isModal: true, windowContext: null, windowStartupLocation, cancellationToken, isMainDialog: true);
        }
        
        public async Task<bool?> ShowDialog(IDialogViewModel viewModel, IWindowContextReference? windowContext = null, CancellationToken cancellationToken = default, WindowStartupLocation? windowStartupLocation = null)
        {
            return await ShowDialog(viewModel: viewModel, isModal: true, windowContext, windowStartupLocation, cancellationToken, isMainDialog: false);
        }

        /// <summary>
        /// Non-modal. The returned task completes only after the window raises Closed, and the null
        /// result is discarded.
        /// </summary>
        public async Task Show(IDialogViewModel viewModel, IWindowContextReference? windowContext = null, WindowStartupLocation? windowStartupLocation = null, CancellationToken cancellationToken = default)
        {
            _ = await ShowDialog(viewModel: viewModel, isModal: false, windowContext: windowContext, windowStartupLocation, cancellationToken,
                isMainDialog: false);
        }

        /// <summary>
        /// All window set-up and showing happens inside one delegate passed to
        /// _mainThreadScheduler.InvokeAsync, and the outer task resolves to that delegate's result.
        /// A modal dialog yields what popup.ShowDialog returns. A non-modal dialog yields null, and
        /// so does a window that was cancelled or already closing before being shown.
        /// </summary>
        private async Task<bool?> ShowDialog(IDialogViewModel viewModel, bool isModal, IWindowContextReference? windowContext, WindowStartupLocation? startupLocation, CancellationToken cancellationToken = default, bool isMainDialog = false)
        {
            Log.InfoFormat("Showing {0}dialog {1} of type {2}", isModal ? "modal " : "", viewModel.Title, viewModel.GetType().ToString());
            var result = await _mainThreadScheduler.InvokeAsync(async () =>
            {
                IWindow popup = _windowFactory.CreateDialogWindow(viewModel);
                
                if (!isMainDialog)
                {
                    // Modal dialogs and CenterOwner placement force an owner even with no
                    // windowContext, falling back to the main window handle.
                    MaintainOwner(windowContext, popup, forceOwner: isModal || startupLocation == WindowStartupLocation.CenterOwner);
                }

                if (isMainDialog && _mainWindow is not null)
                {
                    Log.WarnFormat("Showing main dialog {0} while main window is not null - {1}", viewModel, _mainWindow);
                }
                
                // Bitwise test of the Title flag: any WindowButtons value that includes Title
                // gives a nonzero AND and so true.
                var showInTaskbar = (viewModel.WindowButtons & WindowButtons.Title) > 0;
                // With no main window every dialog appears in the taskbar. Otherwise only dialogs
                // whose buttons include Title appear there.
                popup.ShowInTaskbar = _mainWindow == null || showInTaskbar;
                viewModel.WindowContext = new WindowContext(this, _screenService, popup);

                // Size is set before position because SetupWindowPosition reads SizeToContent,
                // which SetupWindowSize may change, to decide whether size is saved too.
                SetupWindowSize(viewModel, popup);
                SetupWindowPosition(viewModel, popup, startupLocation);
                HandleNotifyUserEvents(viewModel, popup);
                HandleActivateDialogEvent(viewModel, popup);
                CatchDialogClosing(viewModel, popup, setResult: isModal);
                HandlePopupLifecycleEvents(viewModel, popup);
                // Top-most dialogs start flashing, with uint.MaxValue as the count, on their first
                // activation only. The handler removes itself when it runs.
                if (viewModel.IsTopMost)
                {
                    EventHandler? activated = null;
                    activated = (s, a) =>
                    {
                        if (s is IWindow w)
                        {
                            w.Activated -= activated;
                            w.FlashWindow(uint.MaxValue);
                        }
                    };
                    popup.Activated += activated;
                }

                // A cancellation closes the window through the scheduler. The registration is
                // disposed when the modal ShowDialog call returns, or when a non-modal window
                // raises Closed.
                var cancellationTokenRegistration = cancellationToken.Register(() => _mainThreadScheduler.InvokeAsync(popup.Close));

                // Covers a token already cancelled, or a window closed during the handler set-up
                // above: returns null without showing the window.
                if (cancellationToken.IsCancellationRequested || popup.IsClosing)
                {
                    return null;
                }
                
                if (isModal)
                {
                    popup.Topmost = true;
                    try
                    {
                        return popup.ShowDialog();
                    }
                    finally
                    {
                        cancellationTokenRegistration.Dispose();
                    }
                }
                else
                {
                    // The delegate awaits this source, so the InvokeAsync task, and the caller,
                    // stay pending until the window's Closed event completes it through
                    // ActOnClosed.
                    var tcs = new TaskCompletionSource();
                    ActOnClosed(popup, () =>
                    {
                        cancellationTokenRegistration.Dispose();
                        tcs.TryComplete();
                    });
                    popup.Show();
                    popup.BringToFront();

                    // ConfigureAwait(false) lets the continuation that returns null run without
                    // the captured context.
                    await tcs.Task.ConfigureAwait(continueOnCapturedContext: false);
                    return null;
                }
            }).ConfigureAwait(continueOnCapturedContext: false);
                
            // result is a nullable bool, so the log shows True, False or null.
            var resultText = result.HasValue ? result.ToString() : "null";
            Log.InfoFormat("{0}Dialog {1} closed with result {2}", isModal ? "Modal " : "", viewModel.Title, resultText);
            
            
            return result;
        }
        
        /// <summary>
        /// Returns the live ConcurrentDictionary, not a snapshot. Enumerating it does not throw
        /// while dialogs are added or removed, and it may or may not reflect those changes.
        /// </summary>
        public IEnumerable<KeyValuePair<IWindow, IDialogViewModel>> GetActiveDialogs()
        {
            return _currentlyShownDialogs;
        }
        
        /// <summary>
        /// Subjects are handed out as observables, so subscribers see only dialogs shown after they
        /// subscribe.
        /// </summary>
        public IObservable<KeyValuePair<IWindow, IDialogViewModel>> GetDialogShowEvents()
        {
            return _dialogShownSubject;
        }
        
        public IObservable<KeyValuePair<IWindow, IDialogViewModel>> GetDialogUpdatedEvents()
        {
            return _dialogUpdatedSubject;
        }

        /// <summary>
        /// Adds the dialog to _currentlyShownDialogs on Loaded and removes it on Closed. Each
        /// handler detaches itself, so each runs once. updatedHandler is captured so the Closed
        /// handler can remove the exact delegate added on Loaded. If the window closes without
        /// loading, updatedHandler stays null and nothing is unsubscribed.
        /// </summary>
        private void HandlePopupLifecycleEvents(IDialogViewModel viewModel, IWindow popup)
        {
            RoutedEventHandler? loadedEventHandler = null;
            Action? updatedHandler = null;
            loadedEventHandler = (_, _) =>
            {
                popup.Loaded -= loadedEventHandler;
                _currentlyShownDialogs[popup] = viewModel;
                _dialogShownSubject.OnNext(new KeyValuePair<IWindow, IDialogViewModel>(popup, viewModel));
                if (viewModel is IFeedbackViewModel feedbackViewModel)
                {
                    updatedHandler = () => _dialogUpdatedSubject.OnNext(new KeyValuePair<IWindow, IDialogViewModel>(popup, viewModel));
                    feedbackViewModel.ViewModelUpdated += updatedHandler;
                }
            };

            popup.Loaded += loadedEventHandler;

            EventHandler? popupOnClosed = null;
            popupOnClosed = (_, _) =>
            {
                popup.Closed -= popupOnClosed;
                // TryRemove also covers a window that was never added because Loaded never fired.
                _currentlyShownDialogs.TryRemove(popup, out _);
                if (viewModel is IFeedbackViewModel feedbackViewModel && updatedHandler != null)
                {
                    feedbackViewModel.ViewModelUpdated -= updatedHandler;
                }
            };

            popup.Closed += popupOnClosed;
        }

        /// <summary>
        /// Runs action once, on the first Closed event, detaching the handler before invoking it.
        /// </summary>
        private void ActOnClosed(IWindow window, Action action)
        {
            EventHandler? closeAction = null;
            closeAction = (_, _) =>
            {
                window.Closed -= closeAction;
                action.Invoke();
            };
            window.Closed += closeAction;
        }
        
        /// <summary>
        /// Take(1) passes only the first value of CloseObservable to action, after which the
        /// subscription completes.
        /// </summary>
        private void ActOnClose(ICloseDialog dialog, Action<bool?> action)
        {
            dialog.CloseObservable.Take(1).Subscribe(action);
        }
        
        /// <summary>
        /// A nonzero owner that is top-most makes the popup top-most as well. A zero handle only
        /// sets Owner and leaves Topmost unchanged.
        /// </summary>
        private static void SetOwner(IWindow popup, nint owner)
        {
            popup.Owner = owner;
            if (owner != IntPtr.Zero && WindowsAPI.IsWindowTopmost(owner))
            {
                popup.Topmost = true;
            }
        }
        
        /// <summary>
        /// A DefaultWindowSize fixes width and height. Without one, the window sizes to its content
        /// and ResizeMode is set to CanMinimize. MinWindowSize applies in both cases.
        /// </summary>
        private static void SetupWindowSize(IDialogViewModel viewModel, IWindow popup)
        {
            if (viewModel.DefaultWindowSize is { } size)
            {
                popup.Width = size.Width;
                popup.Height = size.Height;
            }
            else
            {
                popup.ResizeMode = ResizeMode.CanMinimize;
                popup.SizeToContent = SizeToContent.WidthAndHeight;
            }

            if (viewModel.MinWindowSize is { } minSize)
            {
                popup.MinWidth = minSize.Width;
                popup.MinHeight = minSize.Height;
            }
        }

        /// <summary>
        /// Placement defaults to CenterScreen. Only Manual placement attaches a settings service.
        /// That service saves position, and also size when SizeToContent is Manual, under the view
        /// model's full type name, so every view model of one type shares one stored entry.
        /// </summary>
        private void SetupWindowPosition(IDialogViewModel viewModel, IWindow popup, WindowStartupLocation? startupLocation)
        {
            var location = startupLocation ?? WindowStartupLocation.CenterScreen;
            popup.WindowStartupLocation = location;
            if (location == WindowStartupLocation.Manual)
            {
                var windowSaveOptions = WindowSaveOptions.Position;
                if (popup.SizeToContent == SizeToContent.Manual)
                {
                    windowSaveOptions |= WindowSaveOptions.Size;
                }

                var service = _windowSettingsServiceFactory();
                service.Attach(popup, viewModel.GetType().FullName, windowSaveOptions);
            }
        }

        /// <summary>
        /// Splash screens are driven by IClosePopup rather than dialog results. The method returns
        /// their context right after Show, without waiting for close. With no settings, a default
        /// SplashScreenSettings is used. A splash screen shown while no main window exists becomes
        /// the temporary main window.
        /// </summary>
        public IWindowContext ShowSplashScreen(IClosePopup viewModel, SplashScreenSettings? settings = null)
        {
            settings ??= new SplashScreenSettings();
            var window = _windowFactory.CreateSplashScreenWindow(viewModel, settings.SplashScreenType);
            window.Topmost = settings.Topmost;
            if (settings.Title != null)
            {
                window.Title = settings.Title;
            }

            if (!settings.NoOwner)
            {
                // Owner is forced here: the parent context's handle, else the main window's, else
                // ownership is deferred.
                MaintainOwner(settings.ParentWindowContext, window, true);
            }

            if (_mainWindow == null)
            {
                SetTemporaryMainWindow(window);
            }

            window.ShowInTaskbar = settings.ShowInTaskbar;
            CatchPopupClosing(viewModel, window);
            // The hide and unhide hooks attach only when the view model also implements
            // IHidePopup.
            CatchPopupHide(viewModel, window);
            CatchPopupUnide(viewModel, window);
            if (viewModel is IBringToFront bringToFront)
            {
                CatchPopupBringToFront(bringToFront, window);
            }
            
            Log.DebugFormat("Showing window {0}", viewModel.GetType().FullName);
            window.Show();
            Log.DebugFormat("Window shown {0}", viewModel.GetType().FullName);
            
            return new WindowContext(this, _screenService, window);
        }

        /// <summary>
        /// Picks the owner handle in order: the context's handle, then the main window's, then
        /// zero. A nonzero handle is applied at once. Otherwise, or when no owner is required, a
        /// real main window takes ownership after the window first renders. With no main window, or
        /// only a temporary one, the window is queued in _windowsToOwn. Example: a non-modal Show
        /// with no context and a real main window takes the ContentRendered path.
        /// </summary>
        private void MaintainOwner(IWindowContextReference? windowContext, IWindow window, bool forceOwner = false)
        {
            if (windowContext is not null || forceOwner)
            {
                // forceowner, no contextref - owner main window if available
                var owner = windowContext?.GetHandle() ?? _mainWindow?.GetHandle() ?? IntPtr.Zero;
                if (owner != IntPtr.Zero)
                {
                    SetOwner(window, owner);
                    return;
                    
                }
            }
            
            if (_mainWindow is not null && _temporaryMainWindowsOpened == false)
            {
                // The window stays top-most until it first renders. It then gets back its earlier
                // Topmost value and becomes owned by whatever _mainWindow holds at that moment.
                var wasTopmost = window.Topmost;
                window.Topmost = true;
                EventHandler? onContentRendered = null;
                
                onContentRendered = (_, _) =>
                {
                    window.ContentRendered -= onContentRendered;
                    window.Topmost = wasTopmost;
                    SetOwner(window, _mainWindow.GetHandle());
                };

                window.ContentRendered += onContentRendered;
            }
            else
            {
                _windowsToOwn.Add(window);
            }
        }

        /// <summary>
        /// Makes a splash window the main window until it starts closing. On Closing it detaches
        /// each owned window, logging and skipping failures, and keeps them in _windowsToOwn for
        /// the next real main window. It clears _mainWindow only if the field still points to this
        /// window, so a real main window set meanwhile is kept.
        /// </summary>
        private void SetTemporaryMainWindow(IWindow window)
        {
            var windowName = window.GetType().FullName;
            Log.InfoFormat("Main window is null, setting Main Window '{0}'", windowName);
            _temporaryMainWindowsOpened = true;
            _mainWindow = window;
            _application.MainWindow = window;

            System.ComponentModel.CancelEventHandler? onClosing = null;
            onClosing = (sender, args) =>
            {
                Log.InfoFormat("Temporary Main Window ({0}) is closing", windowName);
                window.Closing -= onClosing;
                _temporaryMainWindowsOpened = false;
                // Replaces the queue, so any windows queued earlier are dropped from it.
                _windowsToOwn = window.OwnedWindows.ToList();
                
                foreach (var ownedWindow in _windowsToOwn)
                {
                    try
                    {
                        ownedWindow.Owner = IntPtr.Zero;
                    }
                    catch (System.Exception e)
                    {
                        Log.ErrorFormat("Cannot set Owner=null for window {0}", e, window.Title);
                    }
                }
                if (_mainWindow == window)
                {
                    _mainWindow = null;
                    _application.MainWindow = null;
                }
            };

            window.Closing += onClosing;
        }

        /// <summary>
        /// Installs mainWindow as the real main window and shows it. OwnMissedWindows hooks
        /// Activated before Show, so the first activation adopts the queued windows. Clearing
        /// _temporaryMainWindowsOpened lets later windows be owned after rendering instead of being
        /// queued. Taskbar visibility follows the HideFromTaskbar command-line flag.
        /// </summary>
        public void ShowMainWindowInactive(IClosePopup viewModel, IMainWindow mainWindow)
        {
            OwnMissedWindows(mainWindow);
            // When this window raises Closed, the service and the application are left with no
            // main window.
            ActOnClosed(mainWindow, () =>
            {
                _mainWindow = null;
                _application.MainWindow = null;
            });

            _mainWindow = mainWindow;
            _temporaryMainWindowsOpened = false;
            _application.MainWindow = mainWindow;
            mainWindow.ShowInTaskbar = !_commandLineArguments.HideFromTaskbar;
            CatchMainWindowClosed(viewModel, mainWindow);
            Log.DebugFormat($"Showing window {viewModel.GetType().FullName} in {mainWindow.WindowState} state");
            mainWindow.Show();
            Log.DebugFormat($"Window shown {viewModel.GetType().FullName} with WindowState={mainWindow.WindowState}; IsEnabled={mainWindow.IsEnabled}");
        }
        
        /// <summary>
        /// On the first Activated event, gives every queued window the main window's handle as
        /// owner and activates it. A failure on one window is logged and the rest continue. The
        /// queue is then replaced with an empty list.
        /// </summary>
        private void OwnMissedWindows(IWindow mainWindow)
        {
            EventHandler? onActivated = null;
            onActivated = (_, _) =>
            {
                mainWindow.Activated -= onActivated;
                foreach (var win in _windowsToOwn)
                {
                    try
                    {
                        SetOwner(win, mainWindow.GetHandle());
                        win.Activate();
                    }
                    catch (System.Exception e)
                    {
                        Log.Error("Cannot set Owner for window " + win.Title, e);
                    }
                }
                _windowsToOwn = new List<IWindow>();
            };

            mainWindow.Activated += onActivated;
        }

        /// <summary>
        /// Forwards the view model's ActivateWindow request to the window through the scheduler,
        /// restoring a minimized window to Normal. The handler is removed when CloseObservable
        /// first emits.
        /// </summary>
        private void HandleActivateDialogEvent(IDialogViewModel dialog, IWindow window)
        {
            Action viewModelOnActivateWindow = () => _mainThreadScheduler.Invoke(() =>
            {
                window.Activate();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
            });
            
            ActOnClose(dialog, result => dialog.ActivateWindow -= viewModelOnActivateWindow);
            dialog.ActivateWindow += viewModelOnActivateWindow;
        }

        /// <summary>
        /// Only view models implementing INotifyUser get flash handlers. FlashWindowUntilStop
        /// passes uint.MaxValue as the count. All three handlers are removed on the first close
        /// value.
        /// </summary>
        private void HandleNotifyUserEvents(IDialogViewModel dialog, IWindow window)
        {
            if (dialog is not INotifyUser notifyUser)
            {
                return;
            }

            Action<uint> onFlashWindow = a => _mainThreadScheduler.Invoke(() => window.FlashWindow(a));
            Action onFlashWindowUntilStop = () => _mainThreadScheduler.Invoke(() => window.FlashWindow(uint.MaxValue));
            Action onStopFlashingWindow = () => _mainThreadScheduler.Invoke(() => window.StopFlashingWindow());
            
            ActOnClose(dialog, result =>
            {
                notifyUser.FlashWindow -= onFlashWindow;
                notifyUser.FlashWindowUntilStop -= onFlashWindowUntilStop;
                notifyUser.StopFlashingWindow -= onStopFlashingWindow;
            });
            
            notifyUser.FlashWindow += onFlashWindow;
            notifyUser.FlashWindowUntilStop += onFlashWindowUntilStop;
            notifyUser.StopFlashingWindow += onStopFlashingWindow;
        }

        /// <summary>
        /// Two-way close for popups. A Closing event is cancelled and turned into
        /// popupViewModel.Close on the scheduler, unless shutdown has started. The Closing handler
        /// detaches windowOnForciblyClosed first, so that handler calls Close on the view model
        /// only when Closed arrives without this Closing handler having run.
        /// </summary>
        private void CatchPopupClosing(IClosePopup popupViewModel, IWindow window)
        {
            EventHandler windowOnForciblyClosed = (_, _) => popupViewModel.Close();
            System.ComponentModel.CancelEventHandler windowOnClosing = (_, args) =>
            {
                window.Closed -= windowOnForciblyClosed;
                if (_mainThreadScheduler.HasShutdownStarted)
                {
                    return;
                }
                
                Log.DebugFormat("Window closing event raised for '{0}', cancelling", popupViewModel.GetType().Name);
                args.Cancel = true;
                _mainThreadScheduler.ScheduleAsync(popupViewModel.Close);
            };

            Action? closeAction = null;
            
            closeAction = () => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    // closeAction removes itself, so a later ClosePopup does nothing. The Closing
                    // and Closed handlers are removed before window.Close, so this close is not
                    // cancelled and does not call back into the view model.
                    popupViewModel.ClosePopup -= closeAction!;
                    window.Closing -= windowOnClosing;
                    window.Closed -= windowOnForciblyClosed;
                    Log.DebugFormat("Closing window '{0}'", popupViewModel.GetType().Name);
                    window.Close();
                    Log.DebugFormat("Window closed '{0}'", popupViewModel.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while closing dialog", e);
                }
            });
            popupViewModel.ClosePopup += closeAction;

            window.Closing += windowOnClosing;
            window.Closed += windowOnForciblyClosed;
        }
        
        /// <summary>
        /// Hides the window, without closing it, when the view model raises HidePopup. Exceptions
        /// are logged.
        /// </summary>
        private void CatchPopupHide(IClosePopup popupViewModel, IWindow window)
        {
            if (popupViewModel is not IHidePopup hidePopup)
            {
                return;
            }
            
            Action closeAction = () => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    Log.DebugFormat("Hiding window '{0}'", hidePopup.GetType().Name);
                    window.Hide();
                    Log.DebugFormat("Window hidden '{0}'", hidePopup.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while closing dialog", e);
                }
            });
            hidePopup.HidePopup += closeAction;
        }
        
        /// <summary>
        /// Shows the hidden window again when the view model raises UnhidePopup.
        /// </summary>
        private void CatchPopupUnide(IClosePopup popupViewModel, IWindow window)
        {
            if (popupViewModel is not IHidePopup unhidePopup)
            {
                return;
            }

            Action closeAction = () => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    Log.DebugFormat("Hiding window '{0}'", unhidePopup.GetType().Name);
                    window.Show();
                    Log.DebugFormat("Window hidden '{0}'", unhidePopup.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while closing dialog", e);
                }
            });
            unhidePopup.UnhidePopup += closeAction;
        }
        
        /// <summary>
        /// Main-window close wiring. Closing is cancelled into popupViewModel.Close unless shutdown
        /// has started, and ClosePopup closes the window through the scheduler. The Closed handler
        /// detaches all three handlers and then calls Close on the view model, during shutdown as
        /// well.
        /// </summary>
        private void CatchMainWindowClosed(IClosePopup popupViewModel, IMainWindow window)
        {
            System.ComponentModel.CancelEventHandler windowOnClosing = (_, args) =>
            {
                if (_mainThreadScheduler.HasShutdownStarted)
                {
                    return;
                }
                
                Log.DebugFormat("Window closing event raised for '{0}', cancelling", popupViewModel.GetType().Name);
                args.Cancel = true;
                _mainThreadScheduler.ScheduleAsync(popupViewModel.Close);
            };

            Action? closeAction = () => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    Log.DebugFormat("Closing window '{0}'", popupViewModel.GetType().Name);
                    window.Close();
                    Log.DebugFormat("Window closed '{0}'", popupViewModel.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while closing dialog", e);
                }
            });
            EventHandler? windowOnForciblyClosed = null;
            windowOnForciblyClosed = (_, _) =>
            {
                popupViewModel.ClosePopup -= closeAction;
                window.Closing -= windowOnClosing;
                window.Closed -= windowOnForciblyClosed;
                popupViewModel.Close();
            };
            popupViewModel.ClosePopup += closeAction;

            window.Closing += windowOnClosing;
            window.Closed += windowOnForciblyClosed;
        }

        /// <summary>
        /// Dialog close wiring driven by CloseObservable. A cancelled Closing forwards the window's
        /// current DialogResult to the view model. A Closed event not preceded by this Closing
        /// handler closes the view model with null. On the first close value the handlers are
        /// removed, and for modal dialogs a non-null result is written to DialogResult. The window
        /// is then closed.
        /// </summary>
        private void CatchDialogClosing(ICloseDialog dialogViewModel, IWindow window, bool setResult)
        {
            EventHandler windowOnForciblyClosed = (_, _) => dialogViewModel.Close(null);
            System.ComponentModel.CancelEventHandler windowOnClosing = (_, args) =>
            {
                window.Closed -= windowOnForciblyClosed;
                if (_mainThreadScheduler.HasShutdownStarted)
                {
                    return;
                }

                Log.DebugFormat("Window closing event raised for '{0}', cancelling", dialogViewModel.GetType().Name);
                args.Cancel = true;
                _mainThreadScheduler.ScheduleAsync(() => dialogViewModel.Close(window.DialogResult));
            };

            ActOnClose(dialogViewModel, (bool? result) => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    window.Closing -= windowOnClosing;
                    window.Closed -= windowOnForciblyClosed;
                    Log.DebugFormat("Closing window '{0}'", dialogViewModel.GetType().Name);
                    if (setResult)
                    {
                        try
                        {
                            // A null result leaves DialogResult untouched. If the setter throws,
                            // the error is logged and the window is still closed.
                            if (result != null)
                            {
                                window.DialogResult = result;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.ErrorFormat("Exception while setting dialog result to '{0}'.\n Note if you close dialog before opening you should set 'null' result", e, result);
                        }
                        Log.DebugFormat("Dialog result = '{0}'", window.DialogResult);
                    }

                    Log.DebugFormat("Closing window '{0}'", dialogViewModel.GetType().Name);
                    window.Close();
                    Log.DebugFormat("Window closed '{0}'", dialogViewModel.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while closing dialog", e);
                }
            }));

            window.Closing += windowOnClosing;
            window.Closed += windowOnForciblyClosed;
        }

        /// <summary>
        /// Brings the window to front each time the view model raises OnBringToFront. Exceptions
        /// are logged.
        /// </summary>
        private void CatchPopupBringToFront(IBringToFront popupViewModel, IWindow window)
        {
            Action closeAction = () => _mainThreadScheduler.Invoke(() =>
            {
                try
                {
                    Log.DebugFormat("Bringing window to front '{0}'", popupViewModel.GetType().Name);
                    window.BringToFront();
                    Log.DebugFormat("Brought window to front '{0}'", popupViewModel.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Error("Exception while bringing window to front", e);
                }
            });
            popupViewModel.OnBringToFront += closeAction;
        }
    }
}
