/*
 * Hosts a web app's native browser window inside a WPF window by re-parenting the browser's handle
 * as a child and keeping its size in step with the frame. Events from IWebBrowserApp (title, size,
 * window actions, flashing, closure) can arrive on other threads and are marshalled to the
 * dispatcher. Size requests from JavaScript are held until Initialize has applied saved settings,
 * and then the newest one is applied. A user close is cancelled and handed to the app; the window
 * really closes only through ForceClose, reached when the app reports Closed or its Close call
 * fails, after which OnClosed detaches handlers and raises Closed.
 */
namespace BrariVan.Toolbar.WebApps.UI
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using global::Common.Logging;
    using BrariVan.Toolbar.DataAccess;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
    using BrariVan.Toolbar.Foundation.Native;
    using BrariVan.Toolbar.Foundation.UI;
    using BrariVan.Toolbar.Foundation.UI.Common;
    using BrariVan.Toolbar.Foundation.UI.Framework;
    using BrariVan.Toolbar.Foundation.UI.IconService;
    using BrariVan.Toolbar.Foundation.UI.ScreenManagement;
    using BrariVan.Toolbar.Foundation.UI.Windows;
    using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration;
    using BrariVan.Toolbar.WebBrowsers.Contracts;
    using GarlaTro.UI.WinAPI;
    using AppInitialWindowState = BrariVan.Toolbar.DataAccess.AppInitialWindowState;

    internal class WebBrowserWindow : ToolbarWindow, IWebBrowserWindow
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserWindow>();
        private static readonly object LoadComponentLock = new object();
        private readonly IWebBrowserApp _webBrowserApp;
        private readonly IWindowSettingsService _windowSettingsService;
        private readonly IScreenService _screenService;
        private NativeWindow _browserNativeWindow;
        private readonly IIconService _iconService;
        private readonly INativeWebBrowserMessageBoxService _nativeWebBrowserMessageBoxService;
        /// <summary>
        /// Set only by ForceClose; while it is false, OnClosing cancels every close and delegates
        /// it to the browser app.
        /// </summary>
        private bool _forceClose;
        private bool _jsResizingEnabled;
        /// <summary>
        /// Last size requested by JavaScript while resizing was disabled; only the newest request
        /// is kept, and it is cleared once applied.
        /// </summary>
        private BrowserSize _jsRequestedSize;
        private readonly Timer _resizeDelayTimer;
        /// <summary>
        /// Set in OnSourceInitialized; size adjustments are skipped until then.
        /// </summary>
        private volatile bool _initialized;
        /// <summary>
        /// Set by ReleaseResources; volatile because the timer's thread and the dispatcher both
        /// read it.
        /// </summary>
        private volatile bool _released;
        private Foundation.UI.ScreenManagement.IScreen _screen;
        /// <summary>
        /// Screenshot from the last expiry, reused by OnSessionRestoring so both views show the
        /// same image.
        /// </summary>
        private volatile ImageSource _lastScreenshot;
        /// <summary>
        /// Starts with an empty handler so raising it in OnClosed never needs a null check.
        /// </summary>
        public event Action Closed = () =>
        {
        };

        public WebBrowserWindow(IWebBrowserApp webBrowserApp, IWindowSettingsService windowSettingsService,
            IScreenService screenService, IIconService iconService, INativeWebBrowserMessageBoxService nativeWebBrowserMessageBoxService)
        {
            _webBrowserApp = webBrowserApp;
            _windowSettingsService = windowSettingsService;
            _screenService = screenService;
            _iconService = iconService;
            _nativeWebBrowserMessageBoxService = nativeWebBrowserMessageBoxService;

            // EnsureHandle inside SetChildWindow creates this window's handle early, so a browser
            // that already has a window is parented before this window is shown.
            SetChildWindow(_webBrowserApp.BrowserHwnd);

            // When the browser replaces its window, the new handle is parented on the dispatcher;
            // a zero handle just drops the reference.
            _webBrowserApp.BrowserWindowChanged += hwnd =>
            {
                // ReSharper disable once AccessToDisposedClosure
                // ReSharper disable once ConvertToLambdaExpression
                InvokeInDispatcherAsync(() => SetChildWindow(hwnd)).IgnoreAwait(Log,
                    $"Browser {_webBrowserApp.BrowserAppId}: Cannot set new child window");
            };
            _webBrowserApp.TitleChanged += OnChangeTitle;
            _webBrowserApp.SizeChanged += OnResizeRequested;
            _webBrowserApp.WindowActionRequested += OnWindowActionRequested;
            _webBrowserApp.BadgeRequested += OnBadgeRequested;
            _webBrowserApp.Closed += OnWebBrowserAppClosed;

            _webBrowserApp.WindowFlashingChanged += OnChangeWindowFlashing;
            _webBrowserApp.BadgeChanged += OnBadgeChanged;

            // One-shot 100 ms timer: state, size and location changes only start it, so changes
            // arriving while it is running add no extra tick and a burst yields a single
            // adjustment.
            _resizeDelayTimer = new Timer(100) { AutoReset = false };
            _resizeDelayTimer.Elapsed += (sender, args) => { AdjustBrowserWithParent(); };
        }

        private void SetChildWindow(IntPtr browserHwnd)
        {
            // A zero handle means there is nothing to host; ShowAsChild, resizes and the expiry
            // screenshot then do nothing.
            if (IntPtr.Zero == browserHwnd)
            {
                _browserNativeWindow = null;
                return;
            }

            // Load the browser window and show it as child of this window
            _browserNativeWindow = new NativeWindow(browserHwnd);
            var thisHwnd = new WindowInteropHelper(this).EnsureHandle();
            Log.InfoFormat("Showing web browser {{{0}}} as child of window {1}", _webBrowserApp, thisHwnd);
            ShowAsChild(thisHwnd);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Parents the browser again once WPF has built the window source, then allows size
            // adjustments by setting _initialized.
            var thisHwnd = new WindowInteropHelper(this).EnsureHandle();
            Log.InfoFormat("Showing web browser {{{0}}} as child of window {1}", _webBrowserApp, thisHwnd);
            ShowAsChild(thisHwnd);
            _initialized = true;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            ScheduleResize();
            base.OnStateChanged(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            ScheduleResize();
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            ScheduleResize();
            base.OnLocationChanged(e);
        }

        private void OnChangeWindowFlashing(WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {
            InvokeInDispatcherAsync(() =>
                NativeWindowFlashingHelper.SetWindowFlashing(new WindowInteropHelper(this).Handle,
                    windowFlashingDescriptor.Options, windowFlashingDescriptor.Count,
                    windowFlashingDescriptor.PeriodMs))
                .IgnoreAwait(Log,
                    $"Browser {_webBrowserApp.BrowserAppId}: failed to change window flashing");
        }

        private void OnBadgeChanged(BrowserBadgeDto badge)
        {
            Log.Warn("Badges are not supported outside of Magneto.");
        }

        private BrowserBadgeDto OnBadgeRequested()
        {
            Log.Warn("Badges are not supported outside of Magneto.");
            return null;
        }

        private void ScheduleResize()
        {
            // Skipped after release because ReleaseResources has disposed the timer by then.
            if (!_released)
            {
                _resizeDelayTimer.Start();
            }
        }

        private void AdjustBrowserWithParent()
        {
            // Elapsed runs on a thread-pool thread, so the resize is posted to the dispatcher that
            // owns the window.
            Dispatcher.BeginInvoke((Action)AdjustSizeWithParent);
        }

        private void OnChangeTitle(string title)
        {
            // ReSharper disable once AccessToDisposedClosure
            InvokeInDispatcherAsync(() => Title = title)
                .IgnoreAwait(Log,
                    $"Browser {_webBrowserApp.BrowserAppId}: failed to set title");
        }

        internal async Task Initialize(WebBrowserWindowProperties properties)
        {
            // All property changes run on the UI thread; ConfigureAwait(true) keeps the
            // continuation after RestoreAndApplyWindowSettings there as well.
            await InvokeInDispatcherAsync(async () =>
            {
                Title = properties.Title;
                WindowStyle = WindowStyle.SingleBorderWindow;
                ShowInTaskbar = true;
                ShowActivated = true;
                // A non-resizable window can still be minimized but cannot be maximized or resized
                // by dragging.
                ResizeMode = properties.IsResizable ? ResizeMode.CanResize : ResizeMode.CanMinimize;

                var applicationIconModel = _iconService.GetAppImage(properties.AppId);
                Icon = applicationIconModel.Image;

                await RestoreAndApplyWindowSettings(properties).ConfigureAwait(true);

                // Enabled only after the saved settings are applied, so a size the page requested
                // during startup is applied after the restored size, not overwritten by it.
                JsResizingEnabled = true;
            }).ConfigureAwait(false);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Log.InfoFormat("OnClosing, force = {0}", _forceClose);

            // A normal close is cancelled and handed to the browser app on the thread pool; if the
            // app's Close throws, ForceClose ends the window instead.
            if (!_forceClose)
            {
                e.Cancel = true;

                TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    try
                    {
                        await _webBrowserApp.Close().ConfigureAwait(false);
                    }
                    catch (Exception closeException)
                    {
                        Log.ErrorFormat(
                            "Error while closing web browser {0}. Closing it forcibly...", closeException, _webBrowserApp.BrowserAppId);
                        ForceClose().IgnoreAwait(Log, "Cannot close web browser {0}", _webBrowserApp.BrowserAppId);
                    }
                }).IgnoreAwait(Log, messageFormat: "Error during close");
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                Log.InfoFormat("Browser {0} OnClosed", _webBrowserApp.BrowserAppId);

                // Marks the window released and disposes the timer before handlers are detached,
                // so pending resize work stops touching the child window.
                ReleaseResources();

                _webBrowserApp.TitleChanged -= OnChangeTitle;
                _webBrowserApp.SizeChanged -= OnResizeRequested;
                _webBrowserApp.WindowActionRequested -= OnWindowActionRequested;
                _webBrowserApp.BadgeRequested -= OnBadgeRequested;
                _webBrowserApp.WindowFlashingChanged -= OnChangeWindowFlashing;
                _webBrowserApp.BadgeChanged -= OnBadgeChanged;
                _webBrowserApp.Closed -= OnWebBrowserAppClosed;

                // Close underlying browser only in case if it was initiated by user
                TaskHelper.RunOnThreadPool(() => _webBrowserApp.ForceClose())
                    .IgnoreAwait(Log, "Exception while closing web app {{{0}}}", _webBrowserApp);
            }
            finally
            {
                // The finally block makes the base handling and the Closed event run even if
                // detaching handlers or starting the app's close throws.
                base.OnClosed(e);

                Closed();
            }
        }

        public async Task ShowAsync()
        {
            await InvokeInDispatcherAsync(Show).ConfigureAwait(false);
        }

        // ReSharper disable once InconsistentNaming
        public override void BringToFront()
        {
            // Goes through the same dispatcher path as an Activate request coming from the
            // browser.
            OnWindowActionRequested(WebBrowserWindowAction.Activate);
        }

        private void OnWindowActionRequested(WebBrowserWindowAction windowAction)
        {
            InvokeInDispatcherAsync(() =>
            {
                Log.InfoFormat("Browser {0} OnWindowActionRequested {1}", _webBrowserApp.BrowserAppId, windowAction);

                // Runs on the dispatcher; an unknown action throws inside the lambda and is only
                // logged, never propagated to the requester.
                switch (windowAction)
                {
                    case WebBrowserWindowAction.Activate:
                        BringToFrontUtil.ActivateWindow(this);
                        break;
                    case WebBrowserWindowAction.Minimize:
                        WindowState = WindowState.Minimized;
                        break;
                    case WebBrowserWindowAction.Maximize:
                        WindowState = WindowState.Maximized;
                        break;
                    case WebBrowserWindowAction.ShowInactive:
                        var handle = new WindowInteropHelper(this).EnsureHandle();
                        WinApi.ShowInactive(handle);
                        break;
                    case WebBrowserWindowAction.CloseApp:
                        // This Close still passes through OnClosing, so unless the window was
                        // force-closed it is cancelled and handed to the browser app.
                        Close();
                        break;
                    case WebBrowserWindowAction.ActivateContainer:
                        Log.Info("ActivateContainer is not applicable to browser window");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(windowAction), windowAction, null);
                }
            }).IgnoreAwait(Log, messageFormat: $"Browser {_webBrowserApp.BrowserAppId}: Failed to proceed {windowAction}");
        }

        /// <summary>
        ///     Close web app without trying to close the underlying end browser.
        /// </summary>
        public async Task ForceClose()
        {
            Log.DebugFormat("Browser {0} ForceClose", _webBrowserApp.BrowserAppId);
            // Set before Close so OnClosing lets the close through instead of delegating it to the
            // app again.
            _forceClose = true;
            await InvokeInDispatcherAsync(() =>
            {
                ReleaseResources();
                // ReSharper disable once AccessToDisposedClosure
                Close();
            }).ConfigureAwait(true);
        }

        public void OnSessionExpired()
        {
            try
            {
                // The screenshot is taken on the calling thread before switching to the
                // dispatcher; if capture fails it stays null and the view is still shown.
                if (null != _browserNativeWindow)
                {
                    _lastScreenshot = WebBrowsers.LightweightPopup.UI.ScreenshotHelper.CaptureWindowScreenshot(_browserNativeWindow.Hwnd, 0.2d);
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to create snapshot", e);
                _lastScreenshot = null;
            }

            // ReSharper disable once AccessToDisposedClosure
            InvokeInDispatcherAsync(() =>
            {
                SessionExpirationView view;
                // DevExpress InitializeComponent may fails to build a visual tree if called from several threads at the same time
                lock (LoadComponentLock)
                {
                    // The flag is false here and true in OnSessionRestoring; in both cases the
                    // view receives the last captured screenshot.
                    var sessionExpirationInfo = new SessionExpirationInfo(false, _lastScreenshot);
                    view = new SessionExpirationView { DataContext = sessionExpirationInfo };
                }

                // Assigning Content replaces whatever the window was showing with the expiration
                // view.
                Content = view;
            }).IgnoreAwait(Log,
                $"Browser {_webBrowserApp.BrowserAppId}: OnSessionExpired failed");
        }

        public void OnSessionRestoring()
        {
            // ReSharper disable once AccessToDisposedClosure
            InvokeInDispatcherAsync(() =>
            {
                SessionExpirationView view;
                // DevExpress InitializeComponent may fails to build a visual tree if called from several threads at the same time
                lock (LoadComponentLock)
                {
                    // Reuses the screenshot from the last expiry; it is null if none was taken or
                    // the capture failed.
                    var sessionExpirationInfo = new SessionExpirationInfo(true, _lastScreenshot);
                    view = new SessionExpirationView { DataContext = sessionExpirationInfo };
                }

                Content = view;
            }).IgnoreAwait(Log,
                $"Browser {_webBrowserApp.BrowserAppId}: OnSessionRestoring failed");
        }

        public Task<WebBrowserDialogResultStatus> ShowOwnedDialog(WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            // The dialog is shown later on the dispatcher, so the caller is not blocked; the task
            // completes with the user's choice or faults with the exception the message box
            // service threw.
            var resultTaskCompletionSource = new TaskCompletionSource<WebBrowserDialogResultStatus>();

            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    resultTaskCompletionSource.SetResult(_nativeWebBrowserMessageBoxService.ShowDialog(this, dialogDescriptor));
                }
                catch (Exception e)
                {
                    resultTaskCompletionSource.TrySetException(e);
                }
            }));

            return resultTaskCompletionSource.Task;
        }

        private void ReleaseResources()
        {
            // The flag is set before disposal so ScheduleResize and AdjustSizeWithParent stop
            // using the timer and the child window.
            _released = true;
            _resizeDelayTimer.Dispose();
        }

        private void OnWebBrowserAppClosed()
        {
            Log.DebugFormat("Browser {0} Closed", _webBrowserApp.BrowserAppId);
            // ForceClose gets past the cancel in OnClosing; OnClosed removes this handler before
            // calling the app's ForceClose, so that call cannot re-enter here.
            ForceClose().IgnoreAwait(Log,
                "Error while force closing web browser {0}", _webBrowserApp.BrowserAppId);
        }

        private void ShowAsChild(IntPtr hwnd)
        {
            Log.DebugFormat("Browser {0} ShowAsChild hwnd={1}", _webBrowserApp.BrowserAppId, hwnd);
            // Without a hosted browser there is nothing to parent, and only the log line is
            // written.
            if (_browserNativeWindow == null) return;

            // WS_CHILD makes the browser a child of the new parent, WS_VISIBLE keeps it shown and
            // WS_CLIPCHILDREN keeps its painting off its own child windows; the styles are set
            // before SetParent.
            _browserNativeWindow.Styles = WindowStyles.WS_CHILD | WindowStyles.WS_VISIBLE
                                          | WindowStyles.WS_CLIPCHILDREN;

            _browserNativeWindow.SetParent(hwnd);
            _browserNativeWindow.AdjustSizeWithParent();
        }

        private void AdjustSizeWithParent()
        {
            try
            {
                // Skipped before the source is initialized and after release; exceptions are
                // logged so a failed resize does not escape the dispatcher callback.
                if (_initialized && !_released)
                    _browserNativeWindow?.AdjustSizeWithParent();
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while handling resize", e);
            }
        }

        private bool JsResizingEnabled
        {
            get { return _jsResizingEnabled; }
            set
            {
                _jsResizingEnabled = value;

                // Turning it on applies and clears any held size, for example a 1024x768 request
                // that arrived during Initialize is applied once settings are restored.
                if (_jsResizingEnabled && _jsRequestedSize != null)
                {
                    Log.InfoFormat("Browser {0} applying delayed size update to size {1}",
                            _webBrowserApp.BrowserAppId, _jsRequestedSize);

                    UpdateContentSize(_jsRequestedSize.Width, _jsRequestedSize.Height).
                        IgnoreAwait();
                    _jsRequestedSize = null;
                }
            }
        }

        private void OnResizeRequested(BrowserSize newSize)
        {
            Log.InfoFormat("Browser {0} OnResizeRequested: newWidth={1}, newHeight={2}",
                    _webBrowserApp.BrowserAppId, newSize.Width, newSize.Height);

            if (JsResizingEnabled)
            {
                // Clears any held size so an older request cannot be replayed later.
                _jsRequestedSize = null;

                UpdateContentSize(newSize.Width, newSize.Height).
                    IgnoreAwait();
            }
            else
            {
                Log.DebugFormat("Browser {0} delay resize because resizing by JavaScript callbacks is disabled for the current window",
                        _webBrowserApp.BrowserAppId);
                // Overwrites any earlier held request: 800x600 followed by 1024x768 before
                // enabling leaves only 1024x768.
                _jsRequestedSize = newSize;
            }
        }

        private async Task UpdateContentSize(int contentsWidth, int contentsHeight,
            AppInitialWindowState initialWindowState = AppInitialWindowState.Default)
        {
            await InvokeInDispatcherAsync(() =>
            {
                // A maximized initial state ignores the given size; JavaScript requests pass
                // Default and so always resize.
                if (initialWindowState == AppInitialWindowState.Maximized)
                {
                    Log.InfoFormat("Maximizing window '{0}'", Title);
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    Log.InfoFormat("Resizing window '{0}' to size {1}x{2}", Title, contentsWidth, contentsHeight);
                    double borderHeight = SystemParameters.ResizeFrameHorizontalBorderHeight;
                    double borderWidth = SystemParameters.ResizeFrameVerticalBorderWidth;
                    double titleHeight = SystemParameters.CaptionHeight;

                    // The arguments are content sizes, so the frame and caption are added: content
                    // 800x600 with borders of 4 and a caption of 23 gives a window of 808 by 631.
                    Width = contentsWidth + borderWidth * 2;
                    Height = contentsHeight + titleHeight + borderHeight * 2;
                }
            }).ConfigureAwait(false);
        }

        private async Task RestoreAndApplyWindowSettings(WebBrowserWindowProperties properties)
        {
            await UpdateContentSize(properties.Width, properties.Height, properties.InitialWindowState).ConfigureAwait(true);

            // One key per app, so AppId 42 gives "WebAppId42"; position is always saved, size only
            // when the window is resizable.
            var settingsKey = string.Format("WebAppId{0}", properties.AppId);
            var windowSaveOptions = WindowSaveOptions.Position;
            if (properties.IsResizable)
                windowSaveOptions |= WindowSaveOptions.Size;

            // Attach may restore saved bounds over the size just applied; its result tells whether
            // it did.
            bool isRestored = await _windowSettingsService.Attach(this, settingsKey, windowSaveOptions).ConfigureAwait(true);

            // A restored window keeps the screen it landed on; otherwise it is placed on the
            // screen under the mouse cursor and centred there.
            _screen = isRestored ? Screen.FromWindow(this) : _screenService.GetScreenWithMouseCursor();

            if (!isRestored)
            {
                _screenService.CentreWpfWindowOnScreen(this, _screen);
                Log.InfoFormat("Size of Browser window '{0}' has been taken from settings. Width={1}, height={2}",
                               properties.Title, properties.Width, properties.Height);
            }
        }
    }
}
