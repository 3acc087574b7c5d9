/*
 * A WPF border that keeps one child at a time and swaps it between a hosted browser panel, a
 * loading placeholder, a load-failure cover and a session-expiration cover. The swaps are driven
 * by events from the view model set as the DataContext. When the DataContext changes, the handlers
 * move from the old view model to the new one. Browser-handle events dispose the current host and
 * build a new BrowserPanel, load-status events show or update the failure cover or reveal the
 * panel, and session events dispose the host and show an expiration cover. The _sessionExpired and
 * _loadSucceeded flags are shared by these handlers, and Child is assigned only inside Dispatcher
 * callbacks.
 */
#region using statements

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.Progress;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration;
using Common.Logging;

#endregion

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    public class BrowserPanelView : Border
    {
        private static readonly ILog Log = LogManager.GetLogger<BrowserPanelView>();
        private IBrowserPanelViewModel _viewModel;
        /// <summary>
        /// Captured in OnSessionExpired before anything is dispatched, then read inside Dispatcher
        /// callbacks, including the renewing cover shown later.
        /// </summary>
        private volatile ImageSource _lastScreenshot;
        /// <summary>
        /// The host for the current browser window. It can exist while Child shows a cover, and it
        /// is null when there is no window or after disposal.
        /// </summary>
        private BrowserPanel _originalBrowserPanel;
        /// <summary>
        /// Non-null from the moment a failure cover is built until a successful load disposes it.
        /// Repeated failures update it in place.
        /// </summary>
        private LoadFailureViewModel _loadFailureViewModel;
        /// <summary>
        /// Set by OnSessionExpired and cleared by OnSessionRenewing. While true, load-status
        /// updates are ignored and SetBrowserPanel refuses new panels.
        /// </summary>
        private bool _sessionExpired;
        /// <summary>
        /// Set by the first successful load status and cleared on renewal. A new panel is shown at
        /// once only when this is true; otherwise it waits for LoadSuccess.
        /// </summary>
        private bool _loadSucceeded;
        /// <summary>
        /// Kept so that DisposeBrowserPanel can detach it when the panel is disposed before Loaded
        /// fires.
        /// </summary>
        private RoutedEventHandler _loadHandler;

        public BrowserPanelView()
        {
            Log.DebugFormat($"{nameof(BrowserPanelView)} - created");
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// True only when the handle task ran to completion, so reading its Result afterwards
        /// neither blocks nor throws the task's exception.
        /// </summary>
        private bool CheckBrowserInitialized => _viewModel?.BrowserHandle?.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;

        /// <summary>
        /// If true page has any error and cover is visible instead of browser window
        /// </summary>
        public bool IsCovered => Child != null && !(Child is BrowserPanel);

        /// <summary>
        /// The casts require the DataContext to be an IBrowserPanelViewModel or null; any other
        /// type throws InvalidCastException. The old view model is unsubscribed before the new one
        /// is subscribed.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            IBrowserPanelViewModel oldViewModel = (IBrowserPanelViewModel)dependencyPropertyChangedEventArgs.OldValue;
            if (oldViewModel != null)
            {
                UnSubscribeViewModel(oldViewModel);
            }

            IBrowserPanelViewModel newViewModel = (IBrowserPanelViewModel)dependencyPropertyChangedEventArgs.NewValue;
            if (newViewModel != null)
            {
                _viewModel = newViewModel;

                // The placeholder is queued before subscribing, so any Child change raised by the
                // new view model's events is queued after it and replaces it.
                if (_viewModel.ShowLoadingPlaceHolder)
                {
                    ShowLoadingPlaceHolder();
                }

                SubscribeViewModel(newViewModel);
            }
        }

        private void SubscribeViewModel(IBrowserPanelViewModel viewModel)
        {
            viewModel.ViewClosed += OnViewClosed;
            viewModel.BrowserHandleChangedReplay += OnBrowserHandleChanged;
            viewModel.SessionExpired += OnSessionExpired;
            viewModel.SessionRenewing += OnSessionRenewing;
            viewModel.LocationChanged += OnLocationChanged;
            viewModel.LoadStatusUpdated += OnLoadStatusUpdated;
        }

        /// <summary>
        /// Detaches the same six handlers that SubscribeViewModel attaches.
        /// </summary>
        private void UnSubscribeViewModel(IBrowserPanelViewModel viewModel)
        {
            viewModel.BrowserHandleChangedReplay -= OnBrowserHandleChanged;
            viewModel.SessionExpired -= OnSessionExpired;
            viewModel.SessionRenewing -= OnSessionRenewing;
            viewModel.ViewClosed -= OnViewClosed;
            viewModel.LocationChanged -= OnLocationChanged;
            viewModel.LoadStatusUpdated -= OnLoadStatusUpdated;
        }

        /// <summary>
        /// A null strategies object passes three null actions to the failure cover.
        /// </summary>
        private void OnLoadStatusUpdated(LoadStatusInfo loadStatusInfo, ClientReactionStrategies clientReactionStrategies)
        {
            Log.Info("OnLoadStatusUpdated");

            //We don't care anymore if session expired - base state is session expired and on any status change we don't display error cover
            if (_sessionExpired)
            {
                return;
            }

            if (loadStatusInfo.Successfully)
            {
                LoadSuccess();
            }
            else
            {
                LoadFailed(loadStatusInfo, clientReactionStrategies?.RefreshRequest, clientReactionStrategies?.ReloadAppRequest, clientReactionStrategies?.OpenSupportContacts);
            }
        }

        /// <summary>
        /// Marks the load as succeeded so that panels created later are shown immediately. An
        /// existing panel is put back through a queued Dispatcher call.
        /// </summary>
        private void LoadSuccess()
        {
            Log.Info("LoadSuccess");

            _loadSucceeded = true;

            if (_originalBrowserPanel != null)
            {
                ShowBrowserPanel();
            }

            //After load error is shown, any next navigation would possibly be started in other app
            //  and it wouldn't be desirable to show overlay when user sees other app.
            //Cover is disabled always and only enabled back if new navigation is planned in case session expiration.
            //In such case browser panel content is still available and new window overlaps it. No error screen is displayed.
            if (_loadFailureViewModel != null)
            {
                Log.DebugFormat("Receive load success hide cover");

                _loadFailureViewModel?.Dispose();
                _loadFailureViewModel = null;
            }
        }

        /// <summary>
        /// A repeated failure while the failure view is already showing only refreshes its error.
        /// Otherwise a new view model and view are built on the Dispatcher. Note that
        /// LoadFailureViewModel takes reloadApp before refresh, the reverse of this method's
        /// parameter order.
        /// </summary>
        private void LoadFailed(LoadStatusInfo loadStatusInfo, Action refresh, Action reloadApp, Action openSupportContacts)
        {
            if (IsCovered && Child is LoadFailureView && _loadFailureViewModel != null)
            {
                Log.DebugFormat("Receive repeated load fail update error placeholder");

                _loadFailureViewModel.UpdateError(loadStatusInfo);
            }
            else
            {
                InvokeInDispatcherAsync(
                    () =>
                    {
                        Log.DebugFormat("Receive load fail show cover");
                        _loadFailureViewModel = new LoadFailureViewModel(loadStatusInfo, reloadApp, refresh, openSupportContacts);
                        LoadFailureView loadFailureView = new LoadFailureView { DataContext = _loadFailureViewModel };
                        Child = loadFailureView;
                    });
            }
        }

        /// <summary>
        /// Only a panel that is currently shown is told about the move; while a cover is the Child,
        /// nothing happens.
        /// </summary>
        private void OnLocationChanged()
        {
            var browser = Child as BrowserPanel;
            browser?.OnWindowLocationChanged();
        }

        /// <summary>
        /// Detaches from the view model first so that no later event can rebuild a panel after the
        /// host is disposed.
        /// </summary>
        private void OnViewClosed()
        {
            Log.DebugFormat($"{nameof(OnViewClosed)}");
            UnSubscribeViewModel(_viewModel);

            DisposeCurrentHwndHost();
        }

        /// <summary>
        /// Checked twice: the outer check avoids queuing useless work, and the inner one is needed
        /// because a handle change or expiry can dispose or replace the panel between queuing and
        /// running.
        /// </summary>
        private void ShowBrowserPanel()
        {
            if (_originalBrowserPanel != null && Child != _originalBrowserPanel)
            {
                InvokeInDispatcherAsync(() =>
                {
                    Log.DebugFormat(nameof(ShowBrowserPanel));
                    if (_originalBrowserPanel == null || Child == _originalBrowserPanel)
                    {
                        return;
                    }

                    Child = _originalBrowserPanel;
                });
            }
        }

        private void ShowLoadingPlaceHolder()
        {
            InvokeInDispatcherAsync(() =>
            {
                // Checking inside the callback keeps repeated calls from replacing one progress
                // view with another.
                if (!(Child is ProgressView))
                {
                    Log.DebugFormat("Show app loading placeholder");
                    var progressView = new ProgressView{DataContext = new ProgressViewModel("Loading application")};
                    Child = progressView;
                }
            });
        }

        /// <summary>
        /// The host must be disposed on the UI thread, so off-thread callers block in Invoke and
        /// re-enter here on the UI thread. Clearing the field makes later calls return early. Child
        /// is not changed here; callers replace it.
        /// </summary>
        private void DisposeCurrentHwndHost()
        {
            if (_originalBrowserPanel == null)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                InvokeInDispatcher(DisposeCurrentHwndHost);
            }
            else
            {
                DisposeBrowserPanel(_originalBrowserPanel);
                _originalBrowserPanel = null;
            }
        }

        /// <summary>
        /// Detaching the pending Loaded handler stops it from firing for a panel that is already
        /// gone. A Win32Exception during disposal is logged and swallowed; any other exception
        /// propagates.
        /// </summary>
        private void DisposeBrowserPanel(BrowserPanel browserPanel)
        {
            Log.DebugFormat("Disposing current browser panel");

            try
            {
                if (_loadHandler != null)
                {
                    browserPanel.Loaded -= _loadHandler;
                }

                browserPanel.Dispose();
            }
            catch (Win32Exception exception)
            {
                Log.Warn("Win32Exception is caught on disposing", exception);
            }
        }

        /// <summary>
        /// Each new handle first disposes the previous host. A zero handle leaves no panel at all.
        /// </summary>
        private void OnBrowserHandleChanged(IntPtr browserHandle)
        {
            Log.Debug($"OnBrowserHandleChanged HWND:{browserHandle}");

            InvokeInDispatcherAsync(
                () =>
                {
                    Log.Debug($"{nameof(OnBrowserHandleChanged)} - {this.GetHashCode()}");
                    DisposeCurrentHwndHost();
                    if (browserHandle != IntPtr.Zero)
                    {
                        SetBrowserPanel(browserHandle);
                    }
                });
        }

        /// <summary>
        /// Runs on the Dispatcher from OnBrowserHandleChanged. The panel is stored before it is
        /// shown so that a later LoadSuccess can reveal it. The view model is notified at once if
        /// the panel is already loaded; otherwise it is notified on the first Loaded event.
        /// </summary>
        private void SetBrowserPanel(IntPtr browserHandle)
        {
            if (_sessionExpired)
            {
                Log.Warn("Browser panel set after session disposition");
                return;
            }

            Log.DebugFormat($"Setting new browser panel - {this.GetHashCode()}");

            try
            {
                var newBrowserPanel = new BrowserPanel(browserHandle);
                _originalBrowserPanel = newBrowserPanel;
                if (_loadSucceeded)
                {
                    ShowBrowserPanel();
                }

                if (_originalBrowserPanel.IsLoaded)
                {
                    DoOnBrowserPanelLoaded(false);
                }
                else
                {
                    // The correlation context is captured now and restored in the handler, so log
                    // entries from the later Loaded callback carry the same correlation id.
                    var correlationContext = LogContextExtensions.ExtractCorrelationContext();
                    _loadHandler = (_, __) =>
                    {
                        LogContextExtensions.ExecuteWithCorrelationId(
                            () =>
                            {
                                DoOnBrowserPanelLoaded(true);
                            },
                            correlationContext);

                        // The handler detaches itself, so each subscription runs at most once.
                        _originalBrowserPanel.Loaded -= _loadHandler; //unsubscribe from event after execution
                    };
                    _originalBrowserPanel.Loaded += _loadHandler;
                }
            }
            catch (Exception exception)
            {
                Log.Error("Failed to set BrowserPanel", exception);

                // Any failure while creating or wiring the panel leaves the placeholder as Child
                // instead of a browser.
                Child = new NoBrowserPanel();
            }
        }

        /// <summary>
        /// eventHandling is used only in the log entry, to tell the immediate path from the event
        /// path.
        /// </summary>
        private void DoOnBrowserPanelLoaded(bool eventHandling)
        {
            Log.Info($"{nameof(DoOnBrowserPanelLoaded)} - {this.GetHashCode()}, called from event {eventHandling}");

            _viewModel.OnBrowserPanelLoaded();
        }

        /// <summary>
        /// While session is renewed, we show a covering view with progress and when it is completed,
        /// we show the panel view again which in turn gets a new view model. 
        /// </summary>
        private void OnSessionRenewing()
        {
            // The flags are reset synchronously, before the queued cover runs, so status updates
            // arriving afterwards are processed again and a fresh success is needed before a new
            // panel is shown.
            _sessionExpired = false;
            _loadSucceeded = false;

            InvokeInDispatcherAsync(
                () =>
                {
                    Log.Info($"{nameof(OnSessionRenewing)} - {this.GetHashCode()}");
                    DisposeCurrentHwndHost();

                    // Reuses the snapshot taken at expiry, with isRestoring set, while no live
                    // window exists.
                    var info = new SessionExpirationInfo(isRestoring: true, snapshot: _lastScreenshot);
                    var sessionExpirationView = new SessionExpirationView { DataContext = info };
                    Child = sessionExpirationView;
                });
        }

        /// <summary>
        /// The flag is set first so that load updates arriving meanwhile are ignored. The
        /// screenshot is taken before the host is disposed, because it captures the live window.
        /// Invoke blocks the caller until the cover is in place.
        /// </summary>
        private void OnSessionExpired(Action confirmRestartAction)
        {
            _sessionExpired = true;
            _lastScreenshot = PrepareScreenShot();

            InvokeInDispatcher(
                () =>
                {
                    Log.Info($"{nameof(OnSessionExpired)} - {this.GetHashCode()}");
                    DisposeCurrentHwndHost();

                    var info = new SessionExpirationInfo(snapshot: _lastScreenshot, confirmRestartAction: confirmRestartAction);
                    var sessionExpirationView = new SessionExpirationView { DataContext = info };
                    Child = sessionExpirationView;
                });
        }

        private ImageSource PrepareScreenShot()
        {
            try
            {
                // Result is read only when no cover is shown and the handle task has completed;
                // any failure yields null, so the view shows no snapshot.
                if (IsCovered == false && CheckBrowserInitialized)
                {
                    return ScreenshotHelper.CaptureWindowScreenshot(_viewModel.BrowserHandle.Result, 0.2);
                }

                Log.Debug("No browser yet or failed to load to create snapshot");
                return null;
            }
            catch (Exception exception)
            {
                Log.Error("Failed to create snapshot", exception);
                return null;
            }
        }

        /// <summary>
        /// BeginInvoke returns immediately; the action runs later on the UI thread in queue order.
        /// </summary>
        private void InvokeInDispatcherAsync(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        private void InvokeInDispatcherAsyncWithCorrelationIdPropagation(Action action)
        {
            Dispatcher.BeginInvoke(action.WrapWithCorrelationIdPropagation());
        }

        /// <summary>
        /// Invoke blocks until the action has run on the UI thread.
        /// </summary>
        private void InvokeInDispatcher(Action action)
        {
            Dispatcher.Invoke(action);
        }
    }
}
