using BrariVan.Common.Extensions;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;
using GarlaTro.UI.WinAPI;
using BrariVan.Common;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Provides a Windows DWM drop-shadow effect for the window.
    /// </summary>
    public sealed class WindowShadowChromeBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Passes for reported versions 6.0 and 6.1 but not 6.2 or 6.3; a reported 10.0 passes,
        /// since only the minor part is compared once the major part is 6 or more.
        /// </summary>
        private static readonly bool Supports = (Environment.OSVersion.Version.Major >= 6) && (Environment.OSVersion.Version.Minor < 2);

        /// <summary>
        /// DependencyProperty for ChromeThickness property.
        /// </summary>
        public static readonly DependencyProperty ChromeThicknessProperty = DependencyProperty.Register(nameof(ChromeThickness),
            typeof(Thickness),
            typeof(WindowShadowChromeBehavior),
            new PropertyMetadata(new Thickness(1), ChromeThicknessChangedCallback));

        #region Properties

        /// <summary>
        /// Determines the thickness of the chrome frame.
        /// </summary>
        public Thickness ChromeThickness
        {
            get { return (Thickness)GetValue(ChromeThicknessProperty); }
            set { SetValue(ChromeThicknessProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            // When unsupported nothing is subscribed, so OnDetaching later finds only nulls.
            if (!Supports)
            {
                return;
            }

            // The behavior may sit on any element inside the window; the shadow belongs to the
            // enclosing Window, and without one there is no shadow.
            if (!ViewUtilities.TryFindParent(AssociatedObject, out _window))
            {
                return;
            }

            // The shadow is only built once the window has rendered its content for the first
            // time.
            _window.ContentRendered += OnWindowContentRendered;
        }

        /// <summary>
        /// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        protected override void OnDetaching()
        {
            if (_window != null)
            {
                _window.ContentRendered -= OnWindowContentRendered;
                _window = null;
            }

            // Runs even when no window was found, because DisposeWindowShadow does nothing without
            // a shadow.
            DisposeWindowShadow();
        }

        private static void ChromeThicknessChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(dependencyObject is WindowShadowChromeBehavior behavior))
            {
                return;
            }

            // A shadow is rebuilt only if one already exists. Before the first render, the new
            // thickness is simply read when the shadow is first created.
            if (behavior.DisposeWindowShadow())
            {
                behavior.CreateWindowShadow();
                // A new shadow already queues an idle-time draw; this also draws it at once.
                behavior.RequestWindowShadowDraw();
            }
        }

        private void OnWindowContentRendered(object sender, EventArgs e)
        {
            CreateWindowShadow();
        }

        private void CreateWindowShadow()
        {
            // The old reference is overwritten without being disposed, so callers must dispose any
            // existing shadow first.
            _windowShadow = new WindowShadow(_window, ChromeThickness);
        }

        private void RequestWindowShadowDraw()
        {
            _windowShadow?.Invalidate();
        }

        /// <summary>
        /// Returns true only if a shadow existed, so the caller knows whether to recreate it.
        /// </summary>
        private bool DisposeWindowShadow()
        {
            if (_windowShadow != null)
            {
                _windowShadow.Dispose();
                _windowShadow = null;
                return true;
            }

            return false;
        }

        #endregion Methods

        private Window _window;
        private WindowShadow _windowShadow;

        /// <summary>
        /// Provides a win32 dwm extended frame.
        /// </summary>
        public struct Margins
        {
            /// <summary>
            /// Width of the left border that retains its size.
            /// </summary>
            public int Left;

            /// <summary>
            /// Width of the right border that retains its size.
            /// </summary>
            public int Right;

            /// <summary>
            /// Height of the top border that retains its size.
            /// </summary>
            public int Top;

            /// <summary>
            /// Height of the bottom border that retains its size.
            /// </summary>
            public int Bottom;

            /// <summary>
            /// Initializes a new instance of the <see cref="Margins"/> structure using the specified margin parameter.
            /// </summary>
            /// <param name="margin">Margin to apply to all four borders.</param>
            public Margins(int margin)
            {
                Left = margin;
                Top = margin;
                Right = margin;
                Bottom = margin;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Margins"/> structure using the specified thickness parameter.
            /// </summary>
            /// <param name="thickness">Margins to apply to the window.</param>
            public Margins(Thickness thickness)
            {
                // Thickness values are passed on as pixel counts, with no DPI scaling here.
                Left = thickness.Left.ToInt();
                Right = thickness.Right.ToInt();
                Top = thickness.Top.ToInt();
                Bottom = thickness.Bottom.ToInt();
            }
        }

        /// <summary>
        /// Configures the border.
        /// </summary>
        private sealed class WindowShadow : IDisposable
        {
            private readonly Margins _margins;
            private readonly HwndSource _hwndSource;
            private bool _isDisposed;

            #region Native methods

            [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
            private static extern int DwmSetWindowAttribute(IntPtr windowHandle, int attribute, ref int attributeValue, int attributeSize);

            /// <summary>
            /// Margins is passed by reference, so its field order Left, Right, Top, Bottom is the
            /// layout the native call reads. Do not reorder the fields.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
            private static extern int DwmExtendFrameIntoClientArea(IntPtr windowHandle, ref Margins margins);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            private static extern bool InvalidateRect(IntPtr windowHandle, IntPtr rectPtr, bool eraseBackground);

            #endregion Native methods

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowShadow"/> class.
            /// </summary>
            /// <param name="window">Window to monitor.</param>
            /// <param name="margins">Margin to extend inside window chrome frame.</param>
            public WindowShadow(Window window, Thickness margins)
            {
                // EnsureHandle creates the HWND if the window has none yet, so the hook can be
                // attached now.
                IntPtr windowHandle = new WindowInteropHelper(window).EnsureHandle();

                _margins = new Margins(margins);
                _hwndSource = HwndSource.FromHwnd(windowHandle);

                // If no HwndSource exists, nothing is hooked, and Invalidate and Dispose do
                // nothing.
                _hwndSource?.AddHook(ProcessMessage);

                // The first draw waits until the dispatcher is idle, after pending layout and
                // rendering.
                window.Dispatcher.BeginInvoke(new Action(Invalidate), DispatcherPriority.ApplicationIdle);
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Repaint and refresh the border.
            /// </summary>
            public void Invalidate()
            {
                if (_hwndSource != null)
                {
                    Draw();
                }
            }

            /// <summary>
            /// Restores the border to its original state.
            /// </summary>
            public void Dispose()
            {
                // Runs at most once. With no source, nothing was hooked and there is nothing to
                // undo.
                if ((!_isDisposed) && (_hwndSource != null))
                {
                    _hwndSource.RemoveHook(ProcessMessage);
                    Clear();

                    _isDisposed = true;
                }
            }

            private static void Draw(IntPtr windowHandle, Margins margins)
            {
                int attributeValue = 2 /* NCRenderingPolicy.Enabled */ ;

                // The frame is extended only if enabling the rendering policy succeeded; otherwise
                // the window is left as it was.
                if (DwmSetWindowAttribute(windowHandle, 2, ref attributeValue, 4 /* sizeof (NCRenderingPolicy.Enabled) */) == 0 /* S_OK */)
                {
                    DwmExtendFrameIntoClientArea(windowHandle, ref margins);

                    // Repaints the whole client area without erasing the background.
                    InvalidateRect(windowHandle, IntPtr.Zero, false);
                }
            }

            private static void Clear(IntPtr windowHandle)
            {
                // Zero margins remove the frame extension again.
                Margins margins = new Margins();

                DwmExtendFrameIntoClientArea(windowHandle, ref margins);
            }

            private IntPtr ProcessMessage(IntPtr windowHandle, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
            {
                WindowsMessage windowsMsg = (WindowsMessage)msg;

                // The extension is removed while the window is moved or resized and drawn again
                // when that ends.
                if ((windowsMsg == WindowsMessage.EnterSizeMove))
                {
                    Clear();
                }
                else if ((windowsMsg == WindowsMessage.ExitSizeMove))
                {
                    Draw();
                }
                else if ((windowsMsg == WindowsMessage.WindowDestroy))
                {
                    // Destruction unhooks from inside the hook callback, so no later messages
                    // reach a dead window.
                    Dispose();
                }

                // handled is never set, so every message still reaches WPF and the other hooks.
                return IntPtr.Zero;
            }

            private void Clear()
            {
                Clear(_hwndSource.Handle);
            }

            private void Draw()
            {
                Draw(_hwndSource.Handle, _margins);
            }

            #endregion Methods
        }
    }
}
