/*
 * A WPF window that pops up near the top-right corner of a parent window and reports how it was
 * dismissed through a task. ShowAsync positions and shows the window and returns the task of a
 * TaskCompletionSource. The nested observer watches the view model's Result property, completes
 * the task with that value and closes the window. Any other way of closing, such as losing
 * activation or being replaced by the factory, completes it with Cancel in OnClosing. After the
 * content renders, the native handle is captured and passed to the view model's content objects,
 * and it is passed again if DataContext changes later.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Windows;
using IWindow = GarlaTro.UI.Windows.IWindow;
using WindowStartupLocation = System.Windows.WindowStartupLocation;
using WindowState = System.Windows.WindowState;
using Drawing = System.Drawing;

namespace GarlaTro.Magneto.UI.Flyout
{
    /// <summary>
    /// Interaction logic for Flyout.xaml
    /// </summary>
    internal partial class Flyout : Window, IFlyout
    {
        /// <summary>
        /// Gap in device-independent units kept from the parent's right edge and from its top edge.
        /// </summary>
        private const int FlyoutWindowOffset = 28;
        /// <summary>
        /// Completed at most once per window; the first completion wins, whether it is a selected
        /// result or the Cancel set while closing.
        /// </summary>
        private readonly TaskCompletionSource<FlyoutResult> _dismissFlyoutCompletionSource =
            new TaskCompletionSource<FlyoutResult>();
        private FlyoutViewModelObserver _viewModelObserver;
        /// <summary>
        /// Set in OnClosing; the deferred deactivation callback and OnContentRendered check it so
        /// they do nothing during shutdown.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Stays IntPtr.Zero until the first content render, which is how OnDataContextChanged
        /// knows whether there is a handle to pass on.
        /// </summary>
        private IntPtr _handle;

        private static readonly ILog Logger = LogManager.GetLogger<Flyout>();

        public Flyout()
        {
            InitializeComponent();

            // Subscribed in the constructor, so a DataContext assigned in an object initializer,
            // as FlyoutFactory does, still builds the observer.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// An explicit parentRectangle wins over parentWindow. A minimized parent gives no
        /// rectangle, so the flyout is centered on the screen. The returned task completes when a
        /// result is chosen or the window closes.
        /// </summary>
        public Task<FlyoutResult> ShowAsync(IWindow parentWindow = null, Drawing.Rectangle? parentRectangle = null, Action<IntPtr> onContentRenderedAction = null)
        {
            if (!parentRectangle.HasValue && parentWindow != null)
            {
                parentRectangle = parentWindow.WindowState != WindowState.Minimized
                    ? parentWindow.GetRectangle()
                    : null;
            }

            if (parentRectangle.HasValue)
            {
                // Right-aligns inside the parent. Example: parent Left 100, Width 800, flyout
                // Width 435 gives Left = 100 + 800 - 435 - 28 = 437, and Top is the parent's Top
                // plus 28.
                Left = parentRectangle.Value.Left + parentRectangle.Value.Width - Width - FlyoutWindowOffset;
                Top = parentRectangle.Value.Top + FlyoutWindowOffset;
                Logger.InfoFormat("Showing flyout at [x, y]: [{0}, {1}]", Left, Top);
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Logger.Info("Showing flyout at center screen");
            }

            // Declared before it is assigned so the lambda can refer to itself and unsubscribe,
            // which makes the callback run only on the first render.
            EventHandler onContentRendered = null;
            onContentRendered = (sender, args) =>
            {
                ContentRendered -= onContentRendered;
                // OnContentRendered stores _handle before the base method raises ContentRendered,
                // so the callback receives the real handle and not Zero.
                onContentRenderedAction?.Invoke(_handle);
            };

            ContentRendered += onContentRendered;
            Show();

            // Only a WPF Window can become Owner; other IWindow implementations leave the flyout
            // without an owner.
            if (parentWindow is Window owner)
            {
                Owner = owner;
            }
            return _dismissFlyoutCompletionSource.Task;
        }

        /// <summary>
        /// Direct cast, so a DataContext that does not implement IFlyoutViewModel throws
        /// InvalidCastException here.
        /// </summary>
        public IFlyoutViewModel ViewModel => (IFlyoutViewModel) DataContext;

        public Drawing.Rectangle GetRectangle()
        {
            // Left, Top, Width and Height are doubles and are truncated toward zero, so fractional
            // positions lose their fraction.
            return new Drawing.Rectangle((int) Left, (int) Top, (int) Width, (int) Height);
        }

        /// <summary>
        /// Disposes the old observer first so the previous view model's PropertyChanged no longer
        /// closes this window. If a handle already exists, it is passed on at once because
        /// ContentRendered will not fire again for the new view model.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModelObserver != null)
            {
                _viewModelObserver.Dispose();
                _viewModelObserver = null;
            }

            if (e.NewValue is IFlyoutViewModel viewModel)
            {
                _viewModelObserver = new FlyoutViewModelObserver(viewModel, this);
                if (_handle != IntPtr.Zero)
                {
                    _viewModelObserver.PropagateHandle(_handle);
                }
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // Once closing has started, no handle is captured and nothing is propagated; only the
            // base behaviour runs.
            if (_isClosing)
            {
                base.OnContentRendered(e);
                return;
            }

            // EnsureHandle returns the existing HWND, or creates one if the window has none yet.
            _handle = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();

            base.OnContentRendered(e);
            _viewModelObserver?.PropagateHandle(_handle);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Deferred at Input priority. The check runs when the callback executes, so a close
            // that started in the meantime, such as a result being selected, is not repeated.
            // Otherwise the view model detaches from its content events and the window closes,
            // which leads OnClosing to complete the task with Cancel.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                new Action(() =>
                {
                    if (!_isClosing)
                    {
                        ViewModel.FlyoutClosed();
                        Close();
                    }
                }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            _isClosing = true;

            // Sets the owner's Topmost to true, then false, then back to the saved value, so its
            // final Topmost setting is unchanged.
            if (Owner != null)
            {
                var topMost = Owner.Topmost;
                Owner.Topmost = true;
                Owner.Topmost = false;
                Owner.Topmost = topMost;
            }
            // Owner is cleared on every close, whether or not one was set.
            Owner = null;
            // A result already set by the observer is kept. Only a close without a result, such as
            // deactivation, an external Close or the factory replacing this flyout, completes with
            // Cancel.
            if (!_dismissFlyoutCompletionSource.Task.IsCompleted)
            {
                _dismissFlyoutCompletionSource.TrySetResult(FlyoutResult.Cancel);
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaches from the view model's PropertyChanged once the window is closed, so later
            // Result changes cannot call Close on it again.
            if (_viewModelObserver != null)
            {
                _viewModelObserver.Dispose();
                _viewModelObserver = null;
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Subscribes to the view model's PropertyChanged when constructed and unsubscribes in
        /// Dispose. It keeps the owning Flyout so it can reach that window's private completion
        /// source.
        /// </summary>
        private class FlyoutViewModelObserver : IDisposable
        {
            private readonly IFlyoutViewModel _viewModel;
            private readonly Flyout _holder;

            public FlyoutViewModelObserver(IFlyoutViewModel viewModel, Flyout holder)
            {
                _viewModel = viewModel;
                _holder = holder;

                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }

            private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Compares against the name built from an expression for Result. When Result
                // changes, the task is completed with the new value before Close, so OnClosing
                // finds the task already completed and does not set Cancel.
                if (e.PropertyName == GetPropertyName(() => this._viewModel.Result))
                {
                    _holder._dismissFlyoutCompletionSource.TrySetResult(_viewModel.Result);
                    _holder.Close();
                    Logger.InfoFormat("Flyout result selected: {0}", _viewModel.Result.ReadableName);
                }
            }

            public void Dispose()
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            private string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
            {
                return propertyExpression.GetParameterName(GetType());
            }

            /// <summary>
            /// Either content can be null; the handle goes to each one that is set.
            /// </summary>
            public void PropagateHandle(IntPtr handle)
            {
                _viewModel.FlyoutUserChoiceContent?.SetHandle(handle);
                _viewModel.FlyoutGenericContent?.SetHandle(handle);
            }
        }
    }
}
