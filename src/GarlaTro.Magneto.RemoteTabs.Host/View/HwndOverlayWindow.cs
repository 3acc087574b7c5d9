/*
 * Keeps a Windows Forms overlay attached to a container window. The constructor lets the strategy
 * configure the form, attaches the form to the container and shows it. From then on, each move or
 * resize of the container goes to the strategy to reposition the overlay and is then announced
 * again through the three events. ChangeParent is the only place handlers are attached: it
 * detaches from the old container first, and OnClosed detaches for good, so the overlay never
 * listens to two windows at once or to one after closing.
 */
using System;
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using Form = System.Windows.Forms.Form;
using FormBorderStyle = System.Windows.Forms.FormBorderStyle;

namespace GarlaTro.Magneto.RemoteTabs.Host.View
{
    /// <summary>
    /// The Windows Forms overlay a remote view's process parents its window to. It is owned by the
    /// Magneto window (the container) that shows the tab, follows that window's rectangle through the
    /// behaviour strategy and tells the remote view controller where the container moved, how it was
    /// sized and its window state.
    /// </summary>
    internal sealed class HwndOverlayWindow : Form, IHwndOverlayWindow
    {
        private readonly IWindowsApi _windowsApi;
        private readonly IOverlayWindowBehaviorStrategy _behaviorStrategy;
        private IWindow _container;

        public HwndOverlayWindow(IWindow container, IWindowsApi windowsApi, IOverlayWindowBehaviorStrategy behaviorStrategy)
        {
            _windowsApi = windowsApi;
            _behaviorStrategy = behaviorStrategy;
            // Prepare runs before the first ChangeParent reads Handle, which creates the native
            // window. Whatever the strategy sets through the Set methods is therefore in place
            // before the form is owned and shown.
            _behaviorStrategy.Prepare(this);
            ChangeParent(container);
            Show();
        }

        /// <summary>
        /// The events start with empty handlers so that the raisers below can invoke them without a
        /// null check.
        /// </summary>
        public event Action<Point> MagnetoContainerLocationChanged = _ => { };

        public event Action<Size> MagnetoContainerSizeChanged = _ => { };

        public event Action<WindowState> MagnetoContainerStateChanged = _ => { };

        /// <summary>
        /// Moves the overlay under another container window (a tab dragged into another window).
        /// </summary>
        public void ChangeParent(IWindow container)
        {
            // _container is null only on the first call, from the constructor. Later calls unhook
            // the previous container so that its events stop moving this overlay.
            if (_container != null)
            {
                _container.LocationChanged -= OnContainerLocationChanged;
                _container.SizeChanged -= OnContainerSizeChanged;
                _container.WindowStateChanged -= OnContainerStateChanged;
            }

            _container = container;
            _container.LocationChanged += OnContainerLocationChanged;
            _container.SizeChanged += OnContainerSizeChanged;
            _container.WindowStateChanged += OnContainerStateChanged;
            // Ownership is set on the two native handles through the Windows API, because the
            // container is an IWindow rather than a Form.
            _windowsApi.SetOwner(Handle, _container.Handle);
            // Called right away so that a re-parented overlay jumps to the new container without
            // waiting for that container to move.
            FollowContainer();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_container != null)
            {
                _container.LocationChanged -= OnContainerLocationChanged;
                _container.SizeChanged -= OnContainerSizeChanged;
                _container.WindowStateChanged -= OnContainerStateChanged;
                // Cleared after unhooking, so a later ChangeParent is treated like the first call.
                _container = null;
            }

            base.OnClosed(e);
        }

        private void OnContainerLocationChanged(object sender, EventArgs e)
        {
            // The overlay follows first and the event is raised after, so a listener sees the
            // overlay already matching the container.
            FollowContainer();
            MagnetoContainerLocationChanged(new Point(_container.Left, _container.Top));
        }

        private void OnContainerSizeChanged(object sender, EventArgs e)
        {
            FollowContainer();
            MagnetoContainerSizeChanged(new Size(_container.Width, _container.Height));
        }

        private void OnContainerStateChanged(object sender, EventArgs e)
        {
            // State changes are only passed on; they do not reposition the overlay.
            MagnetoContainerStateChanged(_container.WindowState);
        }

        private void FollowContainer()
        {
            // Passes the container's left, top, width and height, for example Rect(100, 50, 800,
            // 600). Where the overlay goes within that rectangle is left to the strategy.
            _behaviorStrategy.HandleParentRectangleChanged(this, new Rect(_container.Left, _container.Top, _container.Width, _container.Height));
        }

        public void SetShowInTaskBar(bool show) => ShowInTaskbar = show;

        public void SetFormBorderStyle(FormBorderStyle borderStyle) => FormBorderStyle = borderStyle;

        public void SetBackColor(System.Drawing.Color backColor) => BackColor = backColor;

        public void SetTransparencyKey(System.Drawing.Color transparencyColor) => TransparencyKey = transparencyColor;

        public void SetOpacity(double opacity) => Opacity = opacity;

        /// <summary>
        /// The interface works in doubles while the form uses ints. Setting truncates toward zero,
        /// so 10.7 becomes 10; the next three properties convert the same way.
        /// </summary>
        double IHwndOverlayWindow.Width { get => Width; set => Width = (int)value; }

        double IHwndOverlayWindow.Height { get => Height; set => Height = (int)value; }

        double IHwndOverlayWindow.Left { get => Left; set => Left = (int)value; }

        double IHwndOverlayWindow.Top { get => Top; set => Top = (int)value; }
    }
}
