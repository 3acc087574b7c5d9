/*
 * Wraps a WPF Window behind the component interfaces, forwarding properties to the window and
 * re-raising its events with the adapter as sender. The constructor subscribes to the window's
 * events. The private handlers translate them into typed PropertyChangedEventArgs or gate them:
 * close is cancelled while CanBeClosed is false, and location changes are dropped while minimized.
 * Several operations act on the native handle, which Handle creates on first use and caches. Flags
 * set by the handlers record closing and first render for Close and IsContentRendered.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Properties;
using JetBrains.Annotations;
using GarlaTro.UI.Drawing;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Windows;

internal sealed class WindowAdapter : IWindow, ITitleComponentPart, ICloseComponentPart, IActivationComponentPart, IVisibilityComponentPart, ISizeComponentController, ILocationComponentPart, ILoadComponentPart, IWindowInteropPart
{
    private readonly IWindowsApi _windowsApi;
    private readonly Window      _window;
    /// <summary>
    /// Zero until Handle is first read; after that, the cached native handle.
    /// </summary>
    private          IntPtr      _handle;
    /// <summary>
    /// Set only by OnClosed and reported by Close.
    /// </summary>
    private          Boolean     _isClosed;
    /// <summary>
    /// Set once by OnContentRendered and never reset.
    /// </summary>
    private          Boolean     _isContentRendered;
    /// <summary>
    /// Starts true, so the window closes normally until a caller clears this flag.
    /// </summary>
    private          Boolean     _canBeClosed = true;

    public WindowAdapter(IWindowsApi windowsApi, [NotNull] Window window)
    {
        Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
        Guard.ArgumentIsNotNull(window, nameof(window));

        _windowsApi = windowsApi;
        _window = window;

        // These subscriptions make the window hold a reference to the adapter, so the adapter
        // stays reachable for as long as the window is.
        _window.Loaded += OnLoaded;
        _window.Closing += OnClosing;
        _window.Closed += OnClosed;
        _window.Activated += OnIsActivatedChanged;
        _window.Deactivated += OnIsActivatedChanged;
        _window.IsVisibleChanged += OnIsVisibleChanged;
        _window.LocationChanged += OnLocationChanged;
        _window.StateChanged += OnStateChanged;
        _window.SizeChanged += OnSizeChanged;
        _window.ContentRendered += OnContentRendered;
    }

    #region IWindow Members

    public IntPtr Handle
    {
        get
        {
            // EnsureHandle creates the native window without showing it if none exists yet.
            // Reading Handle early, even before Show, therefore forces creation.
            if (_handle == IntPtr.Zero)
                _handle = new WindowInteropHelper(_window).EnsureHandle();
            return _handle;
        }
    }

    public IntPtr OwnerHandle
    {
        get
        {
            var window = _window.Owner;
            // Reading this on an owner that has no native window yet creates one.
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).EnsureHandle();
        }
        // The handle is resolved to a WPF Window through WinApi.GetWindow, and that window is set
        // as the WPF owner.
        set => _window.Owner = WinApi.GetWindow(value);
    }

    public Boolean IsTopmost
    {
        get => _window.Topmost;
        set => _window.Topmost = value;
    }

    public LogicalWindowPlacement WindowPlacement
    {
        // Goes through Handle, so reading or setting the placement creates the native window if
        // needed.
        get => _windowsApi.GetWindowPlacement(Handle);
        set => _windowsApi.SetWindowPlacement(Handle, value);
    }

    public Boolean ShowActivated
    {
        get => _window.ShowActivated;
        set => _window.ShowActivated = value;
    }

    public Boolean IsLoaded => _window.IsLoaded;

    public Rect RestoreBounds => _window.RestoreBounds;

    public Visual RootVisual => _window;

    public WindowState WindowState
    {
        get => _window.WindowState;
        set => _window.WindowState = value;
    }

    public Object Content
    {
        get => _window.Content;
        set => _window.Content = value;
    }

    public DataTemplate ContentTemplate
    {
        get => _window.ContentTemplate;
        set => _window.ContentTemplate = value;
    }

    /// <summary>
    ///     Gets a value indicating whether the <see cref="IWindow" /> has the focus.
    /// </summary>
    /// <remarks>
    ///     True, if the <see cref="IWindow" /> is active, otherwise false.
    /// </remarks>
    public Boolean IsActive => _window.IsActive;

    public String Title
    {
        get => _window.Title;
        set => _window.Title = value;
    }

    public Boolean CanBeClosed
    {
        get => _canBeClosed;
        set
        {
            // CanBeClosedChanged is raised only on an actual change; setting the same value does
            // nothing.
            if (_canBeClosed == value)
                return;

            _canBeClosed = value;
            RaiseEvent(CanBeClosedChanged, EventArgs.Empty);
        }
    }

    public Double Width
    {
        // The getter reports the rendered ActualWidth while the setter sets the requested Width. A
        // value read right after a write can differ until layout has run; Height behaves the same
        // way.
        get => _window.ActualWidth;
        set => _window.Width = value;
    }

    public Double Height
    {
        get => _window.ActualHeight;
        set => _window.Height = value;
    }

    public Double MaxWidth
    {
        get => _window.MaxWidth;
        set
        {
            // Near-equal values are ignored and raise no event. Both the old and new sizes also
            // carry the current MaxHeight. For example, MaxWidth 800 and MaxHeight 600, set to
            // 1024, gives old (800, 600) and new (1024, 600).
            if (_window.MaxWidth.IsCloseTo(value))
                return;

            var oldValue = new Size(MaxWidth, MaxHeight);
            _window.MaxWidth = value;
            var newValue = new Size(MaxWidth, MaxHeight);
            RaiseEvent(MaxSizeChanged, new PropertyChangedEventArgs<Size>(oldValue, newValue));
        }
    }

    public Double MaxHeight
    {
        get => _window.MaxHeight;
        set
        {
            if (_window.MaxHeight.IsCloseTo(value))
                return;

            var oldValue = new Size(MaxWidth, MaxHeight);
            _window.MaxHeight = value;
            var newValue = new Size(MaxWidth, MaxHeight);
            RaiseEvent(MaxSizeChanged, new PropertyChangedEventArgs<Size>(oldValue, newValue));
        }
    }

    public Double MinWidth
    {
        get => _window.MinWidth;
        set
        {
            if (_window.MinWidth.IsCloseTo(value))
                return;

            // Same pattern as the maximum setters, reported through MinSizeChanged with both
            // minimum dimensions.
            var oldValue = new Size(MinWidth, MinHeight);
            _window.MinWidth = value;
            var newValue = new Size(MinWidth, MinHeight);
            RaiseEvent(MinSizeChanged, new PropertyChangedEventArgs<Size>(oldValue, newValue));
        }
    }

    public Double MinHeight
    {
        get => _window.MinHeight;
        set
        {
            if (_window.MinHeight.IsCloseTo(value))
                return;

            var oldValue = new Size(MinWidth, MinHeight);
            _window.MinHeight = value;
            var newValue = new Size(MinWidth, MinHeight);
            RaiseEvent(MinSizeChanged, new PropertyChangedEventArgs<Size>(oldValue, newValue));
        }
    }

    public Double Left
    {
        get => _window.Left;
        set => _window.Left = value;
    }

    public Double Top
    {
        get => _window.Top;
        set => _window.Top = value;
    }

    public Point Location
    {
        get => new Point(Left, Top);
        set
        {
            // Skipped when the window is already close to the target. Otherwise the native window
            // is moved through the API, with coordinates converted by ToInt.
            if (Location.IsCloseTo(value))
                return;
            _windowsApi.SetWindowLocation(Handle, value.X.ToInt(), value.Y.ToInt());
        }
    }

    public Boolean IsVisible => _window.IsVisible;

    public ImageSource Icon
    {
        get => _window.Icon;
        set => _window.Icon = value;
    }

    public Boolean Restore() => WinApi.Restore(Handle);

    public Boolean RestoreMinimized() => WinApi.RestoreMinimizedWindow(Handle);

    public Boolean RestoreMinimizedInactive() => WinApi.RestoreMinimizedWindowInactive(Handle);

    public Boolean IsContentRendered
    {
        get
        {
            // VerifyAccess throws when called from a thread other than the window's dispatcher
            // thread, so this flag can only be read on that thread.
            _window.VerifyAccess();
            return _isContentRendered;
        }
    }

    public event EventHandler Loaded;

    public event EventHandler ContentRendered;

    /// <summary>
    ///     Occurs, when the IWindow is closed.
    /// </summary>
    public event EventHandler Closed;

    public event EventHandler WindowStateChanged;

    /// <summary>
    ///     Occurs, when the <see cref="IWindow" /> is closing.
    /// </summary>
    public event CancelEventHandler Closing;

    public event EventHandler LocationChanged;

    public event EventHandler CanBeClosedChanged;

    public event EventHandler<PropertyChangedEventArgs<Size>> SizeChanged;

    public event EventHandler<PropertyChangedEventArgs<Size>> MinSizeChanged;

    public event EventHandler<PropertyChangedEventArgs<Size>> MaxSizeChanged;

    public event EventHandler<PropertyChangedEventArgs<Boolean>> IsActiveChanged;

    public event EventHandler<PropertyChangedEventArgs<Boolean>> IsVisibleChanged;

    public Boolean Close()
    {
        // Closing may be cancelled by a handler or by CanBeClosed being false. The result is true
        // only if Closed was handled before Close returned.
        _window.Close();
        return _isClosed;
    }

    public Boolean Activate() => _window.Activate();

    public Boolean BringToFront() => WinApi.BringToFront(Handle);

    public Boolean ShowInactive() => WinApi.ShowInactive(Handle);

    public Boolean Show()
    {
        // Returns the resulting visibility rather than a success code from Show; Hide does the
        // same, inverted.
        _window.Show();
        return _window.IsVisible;
    }

    public Boolean Hide()
    {
        _window.Hide();
        return !_window.IsVisible;
    }

    public event EventHandler<PropertyChangedEventArgs<String>> TitleChanged
    {
        add { }
        remove { }
    }

    #endregion

    private void OnLoaded(Object sender, RoutedEventArgs e) => RaiseEvent(Loaded, EventArgs.Empty);

    private void OnContentRendered(Object sender, EventArgs e)
    {
        _isContentRendered = true;
        RaiseEvent(ContentRendered, EventArgs.Empty);
    }

    private void OnClosing(Object sender, CancelEventArgs e)
    {
        // When closing is blocked, the event is cancelled and Closing subscribers are never
        // notified. Otherwise they receive the same arguments and can set Cancel themselves.
        if (CanBeClosed)
        {
            Closing?.Invoke(this, e);
        }
        else
        {
            e.Cancel = true;
        }
    }

    private void OnClosed(Object sender, EventArgs e)
    {
        _isClosed = true;
        RaiseEvent(Closed, EventArgs.Empty);
    }

    private void OnIsActivatedChanged(Object sender, EventArgs e)
        => RaiseEvent(IsActiveChanged, new PropertyChangedEventArgs<Boolean>(!IsActive, IsActive));

    private void OnIsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        // Dependency property values arrive boxed and are unboxed as Boolean.
        var arguments = new PropertyChangedEventArgs<Boolean>((Boolean) e.OldValue, (Boolean) e.NewValue);
        RaiseEvent(IsVisibleChanged, arguments);
    }

    private void OnLocationChanged(Object sender, EventArgs e)
    {
        // Moves reported while the native window is minimized are dropped, so subscribers only see
        // moves of a window that is not minimized.
        if (!_windowsApi.IsWindowMinimized(Handle))
            RaiseEvent(LocationChanged, EventArgs.Empty);
    }

    private void OnStateChanged(Object sender, EventArgs e) => RaiseEvent(WindowStateChanged, EventArgs.Empty);

    private void OnSizeChanged(Object sender, SizeChangedEventArgs e)
    {
        RaiseEvent(SizeChanged, new PropertyChangedEventArgs<Size>(e.PreviousSize, e.NewSize));
    }

    /// <summary>
    /// Both helpers tolerate having no subscribers and pass the adapter, not the WPF window, as
    /// sender.
    /// </summary>
    private void RaiseEvent(EventHandler handler, EventArgs arguments) => handler?.Invoke(this, arguments);

    private void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, TEventArgs arguments) where TEventArgs : EventArgs => handler?.Invoke(this, arguments);
}
