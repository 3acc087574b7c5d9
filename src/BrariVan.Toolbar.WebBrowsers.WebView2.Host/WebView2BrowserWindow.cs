/*
 * Hosts a WPF WebView2 control in a window that is either a plain browser window or a popup with
 * its own XAML chrome and a WebViewHost slot for the control. Size and DPI changes are debounced
 * through a 100 ms timer before the control is resized on the dispatcher. Closing a popup is
 * deferred once: the page is navigated to about:blank, and Close is repeated after that navigation
 * completes or 1500 ms pass. Closing always disposes the window, which unhooks handlers and
 * disposes the control. A load-failure view can be swapped in for the control and back.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.WebView2;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;
  internal sealed partial class WebView2BrowserWindow : Window, IHandleHolder, IDisposable
  {
    private static readonly ILog Log = LogManager.GetLogger<WebView2BrowserWindow>();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    private string _url;
    /// <summary>
    /// This is the debounce timer. Each size or DPI change restarts it, so ResizeTimer_Tick only
    /// runs after 100 ms with no further change.
    /// </summary>
    private DispatcherTimer _resizeTimer;
    private readonly bool _isPopup;
    /// <summary>
    /// Holds the size at the start of a burst of size changes; on tick it is compared with
    /// _newSize, the size at the end of the burst.
    /// </summary>
    private Size _previousSize;
    private Size _newSize;
    /// <summary>
    /// Set by a DPI change so that the next tick resizes even when the size itself did not change.
    /// </summary>
    private bool _dpiChanged;
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOOLWINDOW = 0x0080;
    /// <summary>
    /// Set once a popup close has been deferred for teardown. The repeated Close from finish then
    /// passes through OnClosing without being cancelled again.
    /// </summary>
    private bool _popupTeardownStarted;
    private static readonly TimeSpan PopupTeardownTimeout = TimeSpan.FromMilliseconds(1500);
    private bool _disposed;

    /// <summary>
    /// Popups load the XAML layout and place the control in WebViewHost. Other windows make the
    /// control their whole content and skip InitializeComponent, so WebViewHost, MaximizeIcon and
    /// TitleBarIcon stay null for them, which the null checks below allow for.
    /// </summary>
    public WebView2BrowserWindow(bool isPopup)
    {
      _isPopup = isPopup;
      WebView2Control = new Microsoft.Web.WebView2.Wpf.WebView2
      {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch
      };

      if (isPopup)
      {
        InitializeComponent();
        WebViewHost.Content = WebView2Control;
        StateChanged += WebView2BrowserWindow_StateChanged;
      }
      else
      {
        Content = WebView2Control;
      }

      _resizeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
      _resizeTimer.Tick += ResizeTimer_Tick;
    }
    public WebView2BrowserWindow(string url) : this(false)
    {
      _url = url;
    }

    public async Task InitializeWebView(
      WebBrowserHostSettings webBrowserHostSettings)
    {
      await WebView2RuntimeUtil.InitializeWebView(
        WebView2Control, webBrowserHostSettings);
    }

    public bool IsHandleCreated { get; private set; }

    public IntPtr Handle { get; private set; }

    public Microsoft.Web.WebView2.Wpf.WebView2 WebView2Control { get; }

    /// <summary>
    /// Size and DPI handlers are attached only here, once the native handle exists;
    /// ResetResizeTimer also requires IsHandleCreated.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      IsHandleCreated = true;
      Handle = new WindowInteropHelper(this).Handle;
      SizeChanged += WebView2BrowserWindow_SizeChanged;
      DpiChanged += WebView2BrowserWindow_DpiChanged;
      Background = Brushes.White;

      // Only non-popup windows get WS_EX_TOOLWINDOW, which leaves them out of the Alt+Tab list.
      if (!_isPopup)
        ExcludeFromAltTab(Handle);

      base.OnSourceInitialized(e);
    }

    private static void ExcludeFromAltTab(IntPtr hwnd)
    {
      if (hwnd == IntPtr.Zero) return;
      try
      {
        // The tool-window bit is ORed into the existing extended style, so other style bits are
        // kept. Failures are logged, not rethrown.
        int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
        SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TOOLWINDOW);
      }
      catch (Exception e)
      {
        Log.Warn("Failed to exclude WebView2 window from Alt+Tab.", e);
      }
    }

    private void ResetResizeTimer()
    {
      if (IsHandleCreated)
      {
        // Stopping and then starting restarts the full interval instead of keeping the time
        // already elapsed.
        _resizeTimer.Stop();
        _resizeTimer.Start();
      }
    }
    private void WebView2BrowserWindow_DpiChanged(object sender, DpiChangedEventArgs e)
    {
      _dpiChanged = true;
      ResetResizeTimer();
    }
    private void WebView2BrowserWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Only the first change of a burst records PreviousSize. For example, 800x600 to 820x600 to
      // 800x600 within 100 ms leaves both _previousSize and _newSize at 800x600, so the tick skips
      // the resize.
      if (!_resizeTimer.IsEnabled)
        _previousSize = e.PreviousSize;
      _newSize = e.NewSize;
      ResetResizeTimer();
    }
    private void ResizeTimer_Tick(object sender, EventArgs e)
    {
      _resizeTimer.Stop();

      // A difference under one unit in both dimensions counts as no change. In that case the
      // resize runs only if a DPI change was seen, and the flag is cleared either way.
      if (Math.Abs(_newSize.Height - _previousSize.Height) < 1.0
        && Math.Abs(_newSize.Width - _previousSize.Width) < 1.0)
      {
        if (_dpiChanged)
          _dpiChanged = false;
        else
          return;
      }
      _dpiChanged = false;
      ResizeControl();
    }
    private void ResizeControl()
    {
      // Runs later on the dispatcher. It returns without change while CoreWebView2 is null, as it
      // is before the control has been initialized.
      Dispatcher.BeginInvoke((Action)(() =>
      {
        try
        {
          if (WebView2Control?.CoreWebView2 == null) return;

          // A popup sizes the control to the WebViewHost area when that area has a positive
          // measured size. Otherwise, and for plain windows, the window's Width and Height are
          // used.
          if (_isPopup && WebViewHost != null
            && WebViewHost.ActualWidth > 0
            && WebViewHost.ActualHeight > 0)
          {
            WebView2Control.Width = WebViewHost.ActualWidth;
            WebView2Control.Height = WebViewHost.ActualHeight;
          }
          else
          {
            WebView2Control.Width = Width;
            WebView2Control.Height = Height;
          }

          WebView2Control.InvalidateMeasure();
          WebView2Control.InvalidateArrange();
          WebView2Control.InvalidateVisual();

          // Visibility is set to Hidden and then back to its previous value, so the net value is
          // unchanged.
          var currentVisibility = WebView2Control.Visibility;
          WebView2Control.Visibility = Visibility.Hidden;
          WebView2Control.Visibility = currentVisibility;

          WebView2Control.UpdateLayout();
        }
        catch (Exception ex)
        {
          Log.Warn("Failed to resize WebView2 after resize.", ex);
        }
      }), DispatcherPriority.Render);
    }

    protected override void OnClosing(
      System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);

      // Teardown applies only to a popup whose close was not already cancelled, whose teardown has
      // not started and which is not disposed. Every other close proceeds normally.
      if (e.Cancel || !_isPopup || _popupTeardownStarted || _disposed)
        return;

      Microsoft.Web.WebView2.Core.CoreWebView2 core;

      // A failure reading CoreWebView2 is treated like a missing core, and the popup then closes
      // without teardown.
      try
      {
        core = WebView2Control?.CoreWebView2;
      }
      catch (Exception)
      {
        core = null;
      }

      if (core == null)
        return;

      _popupTeardownStarted = true;
      // Cancelling this close keeps the window open while about:blank loads. finish later calls
      // Close again, which passes because _popupTeardownStarted is now set.
      e.Cancel = true;

      // The finished flag makes finish act once, whichever of navigation completion, the timeout
      // or a Navigate failure calls it first.
      bool finished = false;
      var timer = new DispatcherTimer { Interval = PopupTeardownTimeout };
      // Declared before it is assigned so that finish can unsubscribe the very same delegate
      // instance.
      EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>
        onCompleted = null;
      Action finish = () =>
      {
        if (finished) return;
        finished = true;
        timer.Stop();
        try { core.NavigationCompleted -= onCompleted; }
        catch (Exception) { }
        // Close is posted rather than called inline, so it runs after the NavigationCompleted or
        // timer callback has returned.
        Dispatcher.BeginInvoke((Action)(() =>
        {
          try { Close(); }
          catch (Exception ex)
          {
            Log.Warn(
              "Failed to close popup after graceful teardown.",
              ex);
          }
        }));
      };

      onCompleted = (s, a) => finish();
      timer.Tick += (s, a) =>
      {
        Log.Warn(
          "Popup graceful teardown timed out; closing anyway.");
        finish();
      };

      try
      {
        // The handler is subscribed and the timer started before Navigate, so a fast completion
        // cannot be missed; the timer caps the wait at 1500 ms.
        core.NavigationCompleted += onCompleted;
        timer.Start();
        core.Navigate("about:blank");
      }
      catch (Exception ex)
      {
        Log.Warn(
          "Popup graceful teardown navigation failed; " +
          "closing immediately.",
          ex);
        finish();
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Closing always disposes. Dispose returns early once _disposed is set, so a later explicit
      // call does nothing.
      Dispose();
    }

    public void Dispose()
    {
      if (_disposed)
        return;

      // Setting this also makes OnClosing skip popup teardown from now on.
      _disposed = true;
      // Stopping the timer and unhooking the handlers stops further ResizeControl calls from being
      // queued for a disposed control.
      _resizeTimer.Stop();
      SizeChanged -= WebView2BrowserWindow_SizeChanged;
      DpiChanged -= WebView2BrowserWindow_DpiChanged;
      _resizeTimer.Tick -= ResizeTimer_Tick;

      // InvalidCastException and COMException from disposing are logged and swallowed, so closing
      // does not throw on them. Other exceptions still propagate.
      try
      {
        WebView2Control?.Dispose();
      }
      catch (InvalidCastException e)
      {
        Log.Warn("Ignored InvalidCastException while disposing WebView2 control (browser already torn down).", e);
      }
      catch (COMException e)
      {
        Log.Warn("Ignored COMException while disposing WebView2 control (browser already torn down).", e);
      }
    }

    public void OnCloseClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    public void OnMaximizeClick(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState == WindowState.Maximized
        ? WindowState.Normal : WindowState.Maximized;
    }

    private void OnMinimizeClick(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState.Minimized;
    }

    /// <summary>
    /// Swaps the maximize button content between the restore and maximize resources to match the
    /// new state. Only popups subscribe to this handler.
    /// </summary>
    private void WebView2BrowserWindow_StateChanged(object sender, EventArgs e)
    {
      if (MaximizeIcon == null) return;
      MaximizeIcon.Content = WindowState == WindowState.Maximized
        ? FindResource("SlimNormalButtonContent")
        : FindResource("SlimMaximizeButtonContent");
    }

    /// <summary>
    /// Sets the icon displayed in the popup's title bar.
    /// </summary>
    public void SetTitleBarIcon(ImageSource icon)
    {
      // A null icon leaves the current one in place. For non-popups TitleBarIcon is null, so the
      // call does nothing.
      if (icon == null || TitleBarIcon == null)
        return;
      TitleBarIcon.Source = icon;
    }

    /// <summary>
    /// The content currently shown inside this window's WebView host:
    /// the WebViewHost content for popups, the window content otherwise.
    /// </summary>
    private object CurrentHostedContent
    {
      // For a popup with no WebViewHost, the getter returns null and the setter drops the value.
      get { return _isPopup ? WebViewHost?.Content : Content; }
      set
      {
        if (_isPopup)
        {
          if (WebViewHost != null)
            WebViewHost.Content = value;
        }
        else
          Content = value;
      }
    }

    /// <summary>
    /// Whether the load-failure view currently replaces the web control.
    /// </summary>
    public bool IsShowingLoadFailure
    {
      get { return CurrentHostedContent is LoadFailureView; }
    }

    /// <summary>
    /// Replaces the web control with the load-failure view.
    /// </summary>
    /// <param name="loadStatusInfo">The navigation failure descriptor.</param>
    /// <param name="reloadAppStrategy">Reload-app action.</param>
    /// <param name="reloadPageStrategy">Reload-page action.</param>
    /// <param name="openSupportContactsStrategy">Open-support-contacts
    /// action.</param>
    public void ShowLoadFailure(
      LoadStatusInfo loadStatusInfo,
      Action reloadAppStrategy,
      Action reloadPageStrategy,
      Action openSupportContactsStrategy)
    {
      // Popups keep a dedicated WebViewHost content control; only swap it
      // there. Never replace the whole window content for a popup.
      if (_isPopup && WebViewHost == null)
        return;

      // When the failure view is already shown, only update its error.
      if (IsShowingLoadFailure && _loadFailureViewModel != null)
      {
        // Reusing the existing view model keeps its original reload and support actions; only the
        // error is replaced.
        _loadFailureViewModel.UpdateError(loadStatusInfo);
        return;
      }

      // Any leftover view model is disposed before a new one replaces it, so at most one is alive
      // at a time.
      _loadFailureViewModel?.Dispose();
      _loadFailureViewModel = new LoadFailureViewModel(
          loadStatusInfo, reloadAppStrategy, reloadPageStrategy,
          openSupportContactsStrategy);

      var view = new LoadFailureView
      {
        DataContext = _loadFailureViewModel
      };
      CurrentHostedContent = view;
    }

    /// <summary>
    /// Restores the web control as the window content, replacing any
    /// load-failure view. Safe to call when the failure view is not
    /// showing.
    /// </summary>
    public void ShowWebView()
    {
      if (_isPopup && WebViewHost == null)
        return;

      // Disposing and clearing the view model makes the next ShowLoadFailure build a fresh view.
      if (_loadFailureViewModel != null)
      {
        _loadFailureViewModel.Dispose();
        _loadFailureViewModel = null;
      }

      // Content is reassigned only when it differs, so calling this while the control is already
      // shown changes nothing.
      if (CurrentHostedContent != WebView2Control)
        CurrentHostedContent = WebView2Control;
    }

    /// <summary>
    /// Non-null while a view built by ShowLoadFailure is current, until ShowWebView clears it.
    /// </summary>
    private LoadFailureViewModel _loadFailureViewModel;
  }
}
