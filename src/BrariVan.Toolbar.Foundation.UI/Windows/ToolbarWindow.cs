/*
 * Lets a WPF window be driven through the IWindow interface. Explicit interface members forward
 * properties, events and methods to the matching Window members. Native owner and handle access
 * goes through WindowInteropHelper. Public helpers add dispatcher invocation, taskbar flashing
 * through WindowExtensions, and bringing the window forward. IsClosing records that a close has
 * begun.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using BrariVan.Toolbar.Foundation.Native;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    public class ToolbarWindow : Window, IWindow
    {
        /// <summary>
        /// Native owner handle, as opposed to the WPF Owner property, so a non-WPF window can own
        /// this one.
        /// </summary>
        nint IWindow.Owner
        {
            // A fresh helper is created on each access; it only wraps this window, so nothing is
            // cached between calls.
            get => new WindowInteropHelper(this).Owner;

            set => new WindowInteropHelper(this).Owner = value;
        }

        /// <summary>
        /// Only owned windows that also implement IWindow are returned, so plain WPF windows owned
        /// by this one are left out.
        /// </summary>
        IEnumerable<IWindow> IWindow.OwnedWindows => OwnedWindows.OfType<IWindow>();

        bool IWindow.Activate()
        {
            // A minimized owner is restored first, because Windows hides owned windows while their
            // owner is minimized, and activation alone would leave this one out of sight.
            if (Owner != null && Owner.WindowState == WindowState.Minimized)
                Owner.WindowState = WindowState.Normal;
            Activate();
            // The bool from WPF's Activate is ignored, so callers through IWindow always see true.
            return true;
        }

        /// <summary>
        /// Each dispatcher overload passes this window as the dispatcher object, so the action runs
        /// on the thread that owns the window.
        /// </summary>
        public Task InvokeInDispatcherAsync(Func<Task> action, System.Windows.Threading.DispatcherPriority dispatcherPriority =  System.Windows.Threading.DispatcherPriority.Normal)
        {
            return DispatcherObjectExtesions.InvokeInDispatcherAsync(this, action, dispatcherPriority);
        }

        public Task InvokeInDispatcherAsync(Action action, System.Windows.Threading.DispatcherPriority dispatcherPriority = System.Windows.Threading.DispatcherPriority.Normal)
        {
            return DispatcherObjectExtesions.InvokeInDispatcherAsync(this, action, dispatcherPriority);
        }

        public Task<T> InvokeInDispatcherAsync<T>(Func<T> action, System.Windows.Threading.DispatcherPriority dispatcherPriority= System.Windows.Threading.DispatcherPriority.Normal)
        {
            return DispatcherObjectExtesions.InvokeInDispatcherAsync<T>(this, action, dispatcherPriority);
        }

        /// <summary>
        /// The count defaults to uint.MaxValue and goes unchanged to the native flashing helper;
        /// StopFlashingWindow ends the flashing.
        /// </summary>
        public void FlashWindow(uint count = uint.MaxValue)
        {
            WindowExtensions.FlashWindow(this, count);
        }

        public void StopFlashingWindow()
        {
            WindowExtensions.StopFlashingWindow(this);
        }

        /// <summary>
        /// Returns zero until the native window exists, which is after Show or after the handle has
        /// otherwise been created.
        /// </summary>
        public nint GetHandle()
        {
            return new WindowInteropHelper(this).Handle;
        }

        public virtual void BringToFront()
        {
            // Setting Normal also restores a maximized window to its normal size before activating
            // it.
            WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Set once a close starts and never reset, so it stays true even if a Closing handler
        /// cancels the close.
        /// </summary>
        public bool IsClosing { get; private set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Set before base.OnClosing raises the Closing event, so Closing handlers already see
            // IsClosing as true.
            IsClosing = true;
            base.OnClosing(e);
        }
        void IWindow.Show()
        {
            Show();
        }

        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IWindow.Close()
        {
            Close();
        }

        void IWindow.Hide()
        {
            Hide();
        }

        void IWindow.VerifyAccess()
        {
            VerifyAccess();
        }

        /// <summary>
        /// Event accessors pass subscriptions straight to the WPF events, so handlers added through
        /// IWindow can also be removed through it.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        event CancelEventHandler IWindow.Closing
        {
            add => Closing += value;
            remove => Closing -= value;
        }

        event EventHandler IWindow.Activated
        {
            add => Activated += value;
            remove => Activated -= value;
        }

        event RoutedEventHandler IWindow.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }

        /// <summary>
        /// From here on, each explicit member reads and writes the Window property of the same name
        /// with no conversion.
        /// </summary>
        WindowState IWindow.WindowState
        {
            get => WindowState;
            set => WindowState = value;
        }

        double IWindow.Left
        {
            get => Left;
            set => Left = value;
        }

        double IWindow.Top
        {
            get => Top;
            set => Top = value;
        }

        void IWindow.InvalidateVisual()
        {
            InvalidateVisual();
        }

        WindowStartupLocation IWindow.WindowStartupLocation
        {
            get => WindowStartupLocation;
            set => WindowStartupLocation = value;
        }

        WindowStyle IWindow.WindowStyle
        {
            get => WindowStyle;
            set => WindowStyle = value;
        }

        bool IWindow.ShowInTaskbar
        {
            get => ShowInTaskbar;
            set => ShowInTaskbar = value;
        }

        bool IWindow.ShowActivated
        {
            get => ShowActivated;
            set => ShowActivated = value;
        }

        ResizeMode IWindow.ResizeMode
        {
            get => ResizeMode;
            set => ResizeMode = value;
        }

        SizeToContent IWindow.SizeToContent
        {
            get => SizeToContent;
            set => SizeToContent = value;
        }

        object IWindow.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        bool? IWindow.DialogResult
        {
            get => DialogResult;
            set => DialogResult = value;
        }

        double IWindow.MinHeight
        {
            get => MinHeight;
            set => MinHeight = value;
        }

        double IWindow.MinWidth
        {
            get => MinWidth;
            set => MinWidth = value;
        }

        bool IWindow.Topmost
        {
            get => Topmost;
            set => Topmost = value;
        }

        event EventHandler IWindow.StateChanged
        {
            add => StateChanged += value;
            remove => StateChanged -= value;
        }
    }
}
