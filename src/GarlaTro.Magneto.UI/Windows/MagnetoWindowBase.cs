/*
 * A WPF window that serves as a window component. It mirrors its own dependency-property changes
 * into component events, and into volatile "safe" copies that other threads can read without the
 * dispatcher. Closing is refused while CanBeClosed is false. Show, hide, activate, close, flash
 * and the On...Changed hooks are protected virtuals, so a subclass can send these requests
 * elsewhere while this class still raises the events. Content goes into ContentHost rather than
 * Window.Content, so each subclass chooses where that content appears.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Drawing;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// What the in-process <see cref="MagnetoWindow"/> and the <see cref="RemoteMagnetoWindow"/> share:
    /// the WPF window behind the window parts (handed on as 056's WindowAdapter does), the title bar
    /// state the window component sets, and the closing protocol, with the controllers
    /// MagnetoWindowComponent hands out as the window.
    /// </summary>
    internal abstract class MagnetoWindowBase : Window, IMagnetoWindow, ISafeWindowController, IRibbonController,
        IForceCloseController, IClosingProtocolController, IVisualEffectsComponentController
    {
        /// <summary>
        /// Supplied by the subclass constructor, which also picks the implementation; placement,
        /// location and flashing go through it using Handle.
        /// </summary>
        protected readonly IWindowsApi WindowsApi;

        /// <summary>
        /// Holds the component's content; each window places it where its content shows.
        /// </summary>
        protected readonly ContentControl ContentHost = new ContentControl { Focusable = false };

        /// <summary>
        /// Caches the native handle after the first Handle read, so EnsureHandle runs at most once.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Starts true, so a new window closes unless something blocks it.
        /// </summary>
        private bool _canBeClosed = true;
        /// <summary>
        /// Set in OnContentRendered and never reset.
        /// </summary>
        private bool _isContentRendered;
        /// <summary>
        /// Set only in OnClosed, so CloseWindow can report whether a Close call actually finished.
        /// </summary>
        private bool _isClosed;
        private SizingMode _sizingMode;
        private bool _isSizeControlled;
        private FlashingDescriptor _flashingDescriptor;
        private ITabBadge _badge;
        private ViewButtons _viewButtons = ViewButtons.All;
        /// <summary>
        /// The four volatile fields are written on the window's thread by the property-change
        /// overrides and RaiseIsActiveChanged. They are read by the Safe properties from any
        /// thread.
        /// </summary>
        private volatile string _titleSafe;
        private volatile bool _isActiveSafe;
        private volatile bool _isTopmostSafe;
        /// <summary>
        /// Held as an int and cast back in WindowStateSafe; zero is WindowState.Normal, which
        /// matches a new window.
        /// </summary>
        private volatile int _windowStateSafe;

        protected MagnetoWindowBase(IWindowsApi windowsApi)
        {
            // Only windowsApi is checked; a null here throws before any event wiring.
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            WindowsApi = windowsApi;
            // Seeded once here because OnPropertyChanged updates the field only when Title changes
            // later.
            _titleSafe = Title;
            // Only keys pressed while focus is inside the content are reported, because the
            // handler sits on ContentHost's preview event. The modifiers are read at the moment
            // the key goes down.
            ContentHost.PreviewKeyDown += (s, e) => KeyPressed?.Invoke(this, new KeyPressedEventArgs(e.Key, Keyboard.Modifiers));
            Loaded += (s, e) => RaiseLoaded();
            // Reports the old and new sizes from WPF's own event through the part event.
            SizeChanged += (s, e) => SizePartChanged?.Invoke(this, new PropertyChangedEventArgs<Size>(e.PreviousSize, e.NewSize));
            // The old value is taken as the negation of the new one.
            IsVisibleChanged += (s, e) => RaiseIsVisibleChanged((bool)e.NewValue);
        }

        #region IWindow

        public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged;
        public event EventHandler CanBeClosedChanged;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;
        public event EventHandler<PropertyChangedEventArgs<Size>> MinSizeChanged;
        public event EventHandler<PropertyChangedEventArgs<Size>> MaxSizeChanged;
        public event EventHandler WindowStateChanged;
        public event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged;
        public event EventHandler<ResizedEventArgs> Resized;
        public event EventHandler<PropertyChangedEventArgs<SizingMode>> SizingModeChanged;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsSizeControlledChanged;
        public event EventHandler<PropertyChangedEventArgs<SizeToContent>> SizeToContentChanged;
        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        /// <summary>
        /// Private backing events for the explicitly implemented part events below. Window's own
        /// Loaded, SizeChanged and IsVisibleChanged stay untouched, and the part events fire only
        /// through the Raise methods.
        /// </summary>
        private event EventHandler LoadedPart;
        private event EventHandler<PropertyChangedEventArgs<Size>> SizePartChanged;
        private event EventHandler<PropertyChangedEventArgs<bool>> IsVisiblePartChanged;

        event EventHandler ILoadComponentPart.Loaded
        {
            add => LoadedPart += value;
            remove => LoadedPart -= value;
        }

        event EventHandler<PropertyChangedEventArgs<Size>> ISizeComponentController.SizeChanged
        {
            add => SizePartChanged += value;
            remove => SizePartChanged -= value;
        }

        event EventHandler<PropertyChangedEventArgs<bool>> IVisibilityComponentPart.IsVisibleChanged
        {
            add => IsVisiblePartChanged += value;
            remove => IsVisiblePartChanged -= value;
        }

        /// <summary>
        /// Creates the native window on first use even if the window was never shown, so reading
        /// Handle has that side effect. Remote windows override this to return the host's handle.
        /// </summary>
        public virtual IntPtr Handle => _handle != IntPtr.Zero ? _handle : (_handle = new WindowInteropHelper(this).EnsureHandle());

        public IntPtr OwnerHandle
        {
            // Reading the owner handle also forces the owner's native window to be created; no
            // owner yields IntPtr.Zero.
            get => Owner == null ? IntPtr.Zero : new WindowInteropHelper(Owner).EnsureHandle();
            set => Owner = WinApi.GetWindow(value);
        }

        public bool IsTopmost
        {
            get => Topmost;
            set => Topmost = value;
        }

        public LogicalWindowPlacement WindowPlacement
        {
            // Both directions go through Handle, so they create the native window when it does not
            // yet exist.
            get => WindowsApi.GetWindowPlacement(Handle);
            set => WindowsApi.SetWindowPlacement(Handle, value);
        }

        public Visual RootVisual => this;

        public Point Location
        {
            get => new Point(Left, Top);
            set
            {
                // A target near the current Left/Top makes no native call; otherwise the
                // coordinates are converted with ToInt and the move is done through WindowsApi.
                if (Location.IsCloseTo(value))
                    return;
                WindowsApi.SetWindowLocation(Handle, value.X.ToInt(), value.Y.ToInt());
            }
        }

        public bool CanBeClosed
        {
            get => _canBeClosed;
            set
            {
                // Nothing happens when the value is unchanged. Otherwise the subclass hook runs
                // before the public event, so a remote host hears of the change before local
                // subscribers do.
                if (_canBeClosed == value)
                    return;
                _canBeClosed = value;
                OnCanBeClosedChanged(value);
                CanBeClosedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsContentRendered
        {
            get
            {
                // Throws when called off the window's dispatcher thread.
                VerifyAccess();
                return _isContentRendered;
            }
        }

        public SizingMode SizingMode
        {
            get => _sizingMode;
            set
            {
                if (_sizingMode == value)
                    return;
                var old = _sizingMode;
                _sizingMode = value;
                OnSizingModeChanged(value);
                SizingModeChanged?.Invoke(this, new PropertyChangedEventArgs<SizingMode>(old, value));
            }
        }

        public bool IsSizeControlled
        {
            get => _isSizeControlled;
            set
            {
                if (_isSizeControlled == value)
                    return;
                _isSizeControlled = value;
                OnIsSizeControlledChanged(value);
                // For a bool that really changed, the old value is simply the negation of the new
                // one.
                IsSizeControlledChanged?.Invoke(this, new PropertyChangedEventArgs<bool>(!value, value));
            }
        }

        object IContentComponentPart.Content
        {
            // Content and template live on ContentHost, not on the Window, so they follow wherever
            // a subclass places the host.
            get => ContentHost.Content;
            set => ContentHost.Content = value;
        }

        DataTemplate IContentComponentPart.ContentTemplate
        {
            get => ContentHost.ContentTemplate;
            set => ContentHost.ContentTemplate = value;
        }

        /// <summary>
        /// Reads the volatile copy, which RaiseIsActiveChanged keeps current.
        /// </summary>
        bool IActivationComponentPart.IsActive => _isActiveSafe;

        bool ILoadComponentPart.IsLoaded => IsContentLoaded;

        bool IVisibilityComponentPart.IsVisible => IsShown;

        /// <summary>
        /// These part calls go through the protected virtuals, so a subclass override changes what
        /// the component's requests do.
        /// </summary>
        bool ICloseComponentPart.Close() => CloseWindow();

        bool IActivationComponentPart.Activate() => ActivateWindow();

        bool IVisibilityComponentPart.Show() => ShowWindow();

        bool IVisibilityComponentPart.Hide() => HideWindow();

        /// <summary>
        /// The native calls all target Handle; in a subclass that overrides Handle they act on that
        /// window instead.
        /// </summary>
        public virtual bool BringToFront() => WinApi.BringToFront(Handle);

        public virtual bool ShowInactive() => WinApi.ShowInactive(Handle);

        public bool Restore() => WinApi.Restore(Handle);

        public bool RestoreMinimized() => WinApi.RestoreMinimizedWindow(Handle);

        public bool RestoreMinimizedInactive() => WinApi.RestoreMinimizedWindowInactive(Handle);

        #endregion IWindow

        #region IMagnetoWindow

        public event EventHandler Attached;
        public event EventHandler<PropertyChangedEventArgs<string>> TitleSafeChanged;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveSafeChanged;
        public event EventHandler<PropertyChangedEventArgs<WindowState>> WindowStateSafeChanged;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsTopmostSafeChanged;
        public event EventHandler<PropertyChangedEventArgs<FlashingDescriptor>> FlashingChanged;
        public event Action<OnBeforeCloseWarningDto> OnBeforeClose;
        public event Action PerformClosingAction;

        public abstract bool IsRemoteClient { get; }

        public abstract bool ShouldApplyActivationStrategy { get; }

        public bool ShouldSkipSplashOnRestore { get; set; }

        public bool IsAttached { get; private set; }

        public string TitleSafe => _titleSafe;

        public bool IsActiveSafe => _isActiveSafe;

        /// <summary>
        /// Converts the stored int back to the enum.
        /// </summary>
        public WindowState WindowStateSafe => (WindowState)_windowStateSafe;

        public bool IsTopmostSafe => _isTopmostSafe;

        /// <summary>
        /// Set only by ForceClose here; it stays true afterwards even if that close was refused.
        /// </summary>
        public bool CloseForced { get; protected set; }

        public bool IsClosed => _isClosed;

        public bool IsGrouped { get; set; }

        public bool IsGroupMoving { get; protected set; }

        /// <summary>
        /// Whether the window may move its group; set from its tabs.
        /// </summary>
        public bool IsGroupMovingEnabled { get; set; }

        /// <summary>
        /// Command of the window's own new-tab button; set from its tabs.
        /// </summary>
        public ICommand AddTabCommand { get; set; }

        public event EventHandler ViewButtonsChanged;

        /// <summary>
        /// Which window buttons may act (the minimize and maximize commands ask); set from its tabs.
        /// </summary>
        public ViewButtons ViewButtons
        {
            // The event fires only on a real change.
            get => _viewButtons;
            set
            {
                if (_viewButtons != value)
                {
                    _viewButtons = value;
                    ViewButtonsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual string TitlePostfix { get; set; }

        public virtual object HeaderContent { get; set; }

        public virtual DataTemplate HeaderContentTemplate { get; set; }

        public virtual object AdornerContent { get; set; }

        public bool AreGesturesEnabled
        {
            get => IsManipulationEnabled;
            set => IsManipulationEnabled = value;
        }

        public FlashingDescriptor FlashingDescriptor
        {
            get => _flashingDescriptor;
            set
            {
                // The descriptor is stored and FlashingChanged fires on every set, even with the
                // same value. Only a non-null descriptor starts flashing, so null just clears what
                // is stored.
                var old = _flashingDescriptor;
                _flashingDescriptor = value;
                if (value != null)
                {
                    Flash(value);
                }
                FlashingChanged?.Invoke(this, new PropertyChangedEventArgs<FlashingDescriptor>(old, value));
            }
        }

        public ITabBadge Badge
        {
            get => _badge;
            set
            {
                // There is no equality check, so the hook runs on every assignment.
                _badge = value;
                OnBadgeChanged(value);
            }
        }

        public virtual bool IsEditingTitle { get; set; }
        public virtual ICommand EditTitleCommand { get; set; }
        public virtual ICommand TitleEditConfirmedCommand { get; set; }
        public virtual ICommand TitleEditCanceledCommand { get; set; }
        public virtual ICommand ShareLayoutCommand { get; set; }
        public virtual SecondaryLoginStatusDto SecondaryLoginStatus { get; set; }
        public virtual bool IsNavigationEnabled { get; set; }
        public virtual bool IsAppLaunchEnabled { get; set; }
        public virtual bool IsRibbonWindowLoaded { get; set; }
        public virtual string NewApplicationsButtonTooltip { get; set; }
        /// <summary>
        /// Null here means no button and no What's New element; GetHoveredNewTabButton and
        /// GetNewTabButtonById return this same value.
        /// </summary>
        public virtual UIElement NewApplicationsButton => null;
        public virtual UIElement WhatsNew => null;
        public ICommand OpenWhatsNewCommand { get; private set; }
        public ICommand NewApplicationsCommand { get; private set; }

        public virtual void SetNewApplicationsCommand(ICommand command) => NewApplicationsCommand = command;

        public virtual void SetWhatsNewCommand(ICommand command) => OpenWhatsNewCommand = command;

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void BindWhatsNewVm(WhatsNewViewModel whatsNewViewModel)
        {
        }

        public virtual UIElement GetHoveredNewTabButton() => NewApplicationsButton;

        public virtual UIElement GetNewTabButtonById(UiKey groupKey) => NewApplicationsButton;

        /// <summary>
        /// Sets the window's normal (restored) size, as a saved layout gives it.
        /// </summary>
        public virtual void SetLayoutSize(Size size)
        {
            Width = size.Width;
            Height = size.Height;
        }

        /// <summary>
        /// Grows or shrinks the window by what the content lacks: the window keeps its frame and
        /// footer around the content's desired size.
        /// </summary>
        public virtual void SetContentSize(Size desiredSize, Size contentSize, Size footerSize)
        {
            // The frame is whatever the window has beyond the content, clamped at zero. For
            // example, ActualWidth 800 with content 760 gives a frame of 40, so a desired width of
            // 900 sets Width to 940. ActualHeight 600 with content 500 and footer 30 gives a frame
            // of 70, so a desired height of 400 sets Height to 500. Resized carries only the
            // desired size.
            var frameWidth = Math.Max(0, ActualWidth - contentSize.Width);
            var frameHeight = Math.Max(0, ActualHeight - contentSize.Height - footerSize.Height);
            Width = desiredSize.Width + frameWidth;
            Height = desiredSize.Height + footerSize.Height + frameHeight;
            Resized?.Invoke(this, new ResizedEventArgs(desiredSize, false));
        }

        public virtual void OnTabAdded(IMagnetoTabComponent tab)
        {
        }

        public virtual void OnTabRemoved(IMagnetoTabComponent tab)
        {
        }

        public void ForceClose()
        {
            // CloseForced is set before CanBeClosed so hooks and handlers already see a forced
            // close. Opening CanBeClosed first keeps OnClosing from cancelling. A Closing
            // subscriber can still cancel, and the result is discarded.
            CloseForced = true;
            CanBeClosed = true;
            CloseWindow();
        }

        public virtual void ClosingActionPerformed()
        {
        }

        /// <summary>
        /// Asks the OnBeforeClose handlers for a warning; null when none gave one.
        /// </summary>
        public OnBeforeCloseWarningDto RaiseOnBeforeClose()
        {
            // A new DTO is passed to every handler in turn, so later handlers can overwrite what
            // earlier ones set. It is returned only if some handler set Active or a non-empty
            // Text.
            var warning = new OnBeforeCloseWarningDto();
            OnBeforeClose?.Invoke(warning);
            return warning.Active || !string.IsNullOrEmpty(warning.Text) ? warning : null;
        }

        public void RaisePerformClosingAction() => PerformClosingAction?.Invoke();

        #endregion IMagnetoWindow

        #region Overridables

        /// <summary>
        /// Whether the window's content is loaded and shown; the window's own state here.
        /// </summary>
        protected virtual bool IsContentLoaded => IsLoaded;

        /// <summary>
        /// Backs the visibility part; a subclass whose Window is never shown substitutes its own
        /// flag.
        /// </summary>
        protected virtual bool IsShown => IsVisible;

        protected void RaiseLoaded() => LoadedPart?.Invoke(this, EventArgs.Empty);

        protected void RaiseIsVisibleChanged(bool isVisible) =>
            IsVisiblePartChanged?.Invoke(this, new PropertyChangedEventArgs<bool>(!isVisible, isVisible));

        protected virtual bool CloseWindow()
        {
            // A cancelled close leaves _isClosed false, so this returns false when CanBeClosed
            // blocked it or a Closing subscriber cancelled.
            Close();
            return _isClosed;
        }

        protected virtual bool ActivateWindow() => Activate();

        protected virtual bool ShowWindow()
        {
            Show();
            // Reports the state after Show and Hide rather than assuming they worked.
            return IsVisible;
        }

        protected virtual bool HideWindow()
        {
            Hide();
            return !IsVisible;
        }

        /// <summary>
        /// Passes the descriptor's count, options and period unchanged to the native flash call.
        /// </summary>
        protected virtual void Flash(FlashingDescriptor descriptor) =>
            WindowsApi.FlashWindow(Handle, descriptor.Count, descriptor.Options, descriptor.Period);

        protected virtual void OnTitleChanged()
        {
        }

        protected virtual void OnBadgeChanged(ITabBadge badge)
        {
        }

        protected virtual void OnCanBeClosedChanged(bool canBeClosed)
        {
        }

        protected virtual void OnSizingModeChanged(SizingMode sizingMode)
        {
        }

        protected virtual void OnIsSizeControlledChanged(bool isSizeControlled)
        {
        }

        protected void RaiseAttached()
        {
            // IsAttached is set before the event so handlers already see it as true.
            IsAttached = true;
            Attached?.Invoke(this, EventArgs.Empty);
        }

        #endregion Overridables

        #region Window overrides

        protected override void OnClosing(CancelEventArgs e)
        {
            // While closing is blocked the Closing subscribers are not asked and the close is
            // cancelled, as the window adapter does.
            if (!CanBeClosed)
            {
                e.Cancel = true;
                return;
            }
            // Only reached when closing is allowed; Closing subscribers raised by the base can
            // still cancel.
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Set before the base raises Closed, so Closed handlers see IsClosed true.
            _isClosed = true;
            base.OnClosed(e);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            _isContentRendered = true;
            base.OnContentRendered(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The base runs first, then the active flag and both active events follow the WPF
            // activation.
            RaiseIsActiveChanged(true);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            RaiseIsActiveChanged(false);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // The old state comes from the safe field before it is overwritten, so the two events
            // report the change seen since the last notification.
            var old = (WindowState)_windowStateSafe;
            _windowStateSafe = (int)WindowState;
            WindowStateChanged?.Invoke(this, EventArgs.Empty);
            WindowStateSafeChanged?.Invoke(this, new PropertyChangedEventArgs<WindowState>(old, WindowState));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TitleProperty)
            {
                // The safe copy is updated before any event, so handlers reading TitleSafe see the
                // new title. Both title events share one args object, and the subclass hook runs
                // last.
                _titleSafe = (string)e.NewValue;
                var args = new PropertyChangedEventArgs<string>((string)e.OldValue, (string)e.NewValue);
                TitleChanged?.Invoke(this, args);
                TitleSafeChanged?.Invoke(this, args);
                OnTitleChanged();
            }
            else if (e.Property == IconProperty)
            {
                IconChanged?.Invoke(this, new PropertyChangedEventArgs<ImageSource>((ImageSource)e.OldValue, (ImageSource)e.NewValue));
            }
            else if (e.Property == TopmostProperty)
            {
                _isTopmostSafe = (bool)e.NewValue;
                IsTopmostSafeChanged?.Invoke(this, new PropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue));
            }
            else if (e.Property == SizeToContentProperty)
            {
                SizeToContentChanged?.Invoke(this, new PropertyChangedEventArgs<SizeToContent>((SizeToContent)e.OldValue, (SizeToContent)e.NewValue));
            }
            else if (e.Property == MinWidthProperty || e.Property == MinHeightProperty)
            {
                // A single notification changes only one dimension, and OldSize rebuilds the
                // previous pair. For example, MinWidth going from 200 to 300 with MinHeight 150
                // reports (200,150) becoming (300,150).
                MinSizeChanged?.Invoke(this, new PropertyChangedEventArgs<Size>(OldSize(e, MinWidth, MinHeight, MinWidthProperty), new Size(MinWidth, MinHeight)));
            }
            else if (e.Property == MaxWidthProperty || e.Property == MaxHeightProperty)
            {
                MaxSizeChanged?.Invoke(this, new PropertyChangedEventArgs<Size>(OldSize(e, MaxWidth, MaxHeight, MaxWidthProperty), new Size(MaxWidth, MaxHeight)));
            }
        }

        #endregion Window overrides

        protected void RaiseIsActiveChanged(bool isActive)
        {
            // The field is written before the events so handlers read the new value. The old value
            // is assumed to be the negation, so callers should only raise this on a real change.
            _isActiveSafe = isActive;
            var args = new PropertyChangedEventArgs<bool>(!isActive, isActive);
            IsActiveChanged?.Invoke(this, args);
            IsActiveSafeChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Takes the old value for whichever dimension changed and the current value for the other.
        /// </summary>
        private static Size OldSize(DependencyPropertyChangedEventArgs e, double width, double height, DependencyProperty widthProperty) =>
            e.Property == widthProperty ? new Size((double)e.OldValue, height) : new Size(width, (double)e.OldValue);
    }
}
