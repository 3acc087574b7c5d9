/*
 * Resizes its host window by hand from up to eight edge and corner thumbs found in the control
 * template. On load it looks up the thumbs and the window. Each drag delta reads the window's
 * native bounds and works out new edges through ChangeHeight and ChangeWidth, with limits scaled
 * from device-independent units to the window's DPI. SetWindowPosition then either hands the size
 * to a controlled content object or stores it as the pending rectangle, which a dispatcher
 * callback or the end of the drag applies with SetWindowPos. Drags are wrapped in WM_ENTERSIZEMOVE
 * and WM_EXITSIZEMOVE, and thumbs are hidden while the window is maximized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.WinAPI;
using Graphics = System.Drawing.Graphics;


namespace BrariVan.Controls.Decorators
{
    [TemplatePart(Name = "PART_TopThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_BottomThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_LeftThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_RightThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_TopLeftThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_TopRightThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_BottomLeftThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_BottomRightThumb", Type = typeof(Thumb))]
    public class WindowResizeDecorator:ContentControl
    {
        /// <summary>
        /// Element whose MinWidth and MinHeight take part in the window's minimum size.
        /// </summary>
        public static readonly DependencyProperty HeaderElementProperty = DependencyProperty.Register("HeaderElement", typeof(FrameworkElement), typeof(WindowResizeDecorator), new PropertyMetadata(null));
        public static readonly DependencyProperty BottomRightThumbStyleProperty = DependencyProperty.Register("BottomRightThumbStyle", typeof(Style), typeof(WindowResizeDecorator), new PropertyMetadata(null));
        public static readonly DependencyProperty ControlledResizableContentProperty = DependencyProperty.Register("ControlledResizableContent", typeof(IControlledResizableContent), typeof(WindowResizeDecorator), new PropertyMetadata(null));
        /// <summary>
        /// When true and ControlledResizableContent is set, drags resize that content instead of
        /// moving the window.
        /// </summary>
        public static readonly DependencyProperty IsSizeControlledProperty = DependencyProperty.Register("IsSizeControlled", typeof(bool), typeof(WindowResizeDecorator), new PropertyMetadata(false));
        /// <summary>
        /// Axes the bottom-right thumb resizes; the other thumbs ignore it. It defaults to None,
        /// which makes that thumb do nothing.
        /// </summary>
        public static readonly DependencyProperty SizingModeProperty = DependencyProperty.Register("SizingMode", typeof(SizingMode), typeof(WindowResizeDecorator), new PropertyMetadata(SizingMode.None));
        public static readonly DependencyProperty CanResizeUpAndLeftProperty = DependencyProperty.Register("CanResizeUpAndLeft", typeof(bool), typeof(WindowResizeDecorator), new PropertyMetadata(true));

        /// <summary>
        /// Lowest width and height, in device-independent units, that a drag can shrink the window
        /// to.
        /// </summary>
        private const double MinWindowBorderLength = 10;

        /// <summary>
        /// Pending bounds waiting to be applied. Each SetWindowPosition call overwrites it, so
        /// several drag deltas queued before the dispatcher runs collapse into one SetWindowPos
        /// with the newest rectangle.
        /// </summary>
        Rect? _latestWindowRect;
        Window _window;

        /// <summary>
        /// Native window handle used to read bounds and DPI and to send messages; it stays zero if
        /// no window was found on load.
        /// </summary>
        IntPtr _windowHandle;

        WindowResizeThumb _bottomRightThumb;
        WindowResizeThumb _topThumb;
        WindowResizeThumb _bottomThumb;
        WindowResizeThumb _leftThumb;
        WindowResizeThumb _rightThumb;
        WindowResizeThumb _topRightThumb;
        WindowResizeThumb _bottomLeftThumb;
        WindowResizeThumb _topLeftThumb;
        /// <summary>
        /// Subscription returned for the WindowState change handler, kept so it can be disposed on
        /// unload.
        /// </summary>
        IDisposable _windowStateChangeAnchor;

        static WindowResizeDecorator()
        {
            // Points the default style lookup at this type, so its theme template, which supplies
            // the PART_ thumbs, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowResizeDecorator), new FrameworkPropertyMetadata(typeof(WindowResizeDecorator)));
        }

        /// <summary>
        /// Gets or sets the header element.
        /// This propery is used to calulate the minimum size of the window.
        /// </summary>
        /// <value>The header element.</value>
        public FrameworkElement HeaderElement
        {
            get { return (FrameworkElement)GetValue(HeaderElementProperty); }
            set { SetValue(HeaderElementProperty, value); }
        }

        /// <summary>
        ///     Indicates whether resizing can be movable. For example, the resize decorator
        ///     of a Designer Window does not allow moving the Window up and to the left
        /// </summary>
        public bool CanResizeUpAndLeft
        {
            get
            {
                return (bool)GetValue(CanResizeUpAndLeftProperty);
            }

            set
            {
                SetValue(CanResizeUpAndLeftProperty, value);
            }
        }

        public WindowResizeDecorator()
        {
            Loaded += OnDecoratorLoaded;
            Unloaded += OnDecoratorUnloaded;
        }

        public SizingMode SizingMode
        {
            get { return (SizingMode)GetValue(SizingModeProperty); }
            set { SetValue(SizingModeProperty, value); }
        }

        public bool IsSizeControlled
        {
            get { return (bool)GetValue(IsSizeControlledProperty); }
            set { SetValue(IsSizeControlledProperty, value); }
        }

        public Style BottomRightThumbStyle
        {
            get { return (Style)GetValue(BottomRightThumbStyleProperty); }
            set { SetValue(BottomRightThumbStyleProperty, value); }
        }

        public IControlledResizableContent ControlledResizableContent
        {
            get { return (IControlledResizableContent)GetValue(ControlledResizableContentProperty); }
            set { SetValue(ControlledResizableContentProperty, value); }
        }

        Rect WindowRect
        {
            // Reads the bounds from GetWindowRect on every access, in screen coordinates, so each
            // drag step starts from where the window currently is rather than from a cached value.
            get
            {
                Rect windowRect;
                NativeApi.GetWindowRect(_windowHandle, out windowRect);
                return windowRect;
            }
        }

        protected IEnumerable<WindowResizeThumb> AllThumbs
        {
            // Template parts that were not found are left out, so a template may provide any
            // subset of the thumbs.
            get { return new[] 
                        { _bottomThumb, 
                          _topThumb, 
                          _leftThumb, 
                          _rightThumb, 
                          _bottomRightThumb,
                          _topLeftThumb,
                          _bottomLeftThumb,
                          _topRightThumb
                        }.Where(x => x != null); 
            }
        }

        double MinWindowWidth
        {
            get
            {
                var minHeight = HeaderElement != null ? HeaderElement.MinWidth : 0;

                // Takes the largest of the window's MinWidth, the header's MinWidth and
                // MinWindowBorderLength. Example: with the window at 0 and the header at 200 the
                // result is 200; with no header and the window at 0, the floor of 10 applies.
                var maxThis = GetMax(_window.MinWidth, minHeight, MinWindowBorderLength);

                return maxThis;
            }
        }

        double MinWindowHeight
        {
            get
            {
                var minHeight = HeaderElement != null  ? HeaderElement.MinHeight : 0;

                // Adds the bottom-right thumb's rendered height to the header's minimum, so the
                // window cannot shrink below header plus thumb. When there is no such thumb,
                // Size.Empty has negative-infinite height, so that term drops out of the maximum.
                var max = GetMax(_window.MinHeight, minHeight + RightBottomThumbSize.Height, MinWindowBorderLength);

                return max;
            }
        }

        double MaxWindowHeight
        {
            // Window.MaxHeight defaults to positive infinity, which leaves GetNewSize without an
            // upper clamp.
            get { return _window.MaxHeight; }
        }

        double MaxWindowWidth
        {
            get { return _window.MaxWidth; }
        }

        Size RightBottomThumbSize
        {
            get
            {
                return _bottomRightThumb == null ? Size.Empty : _bottomRightThumb.RenderSize;
            }
        }

        protected Thumb BottomRightThumb
        {
            get
            {
                return _bottomRightThumb;
            }
        }

        protected Thumb TopThumb
        {
            get
            {
                return _topThumb;
            }
        }

        protected Thumb BottomThumb
        {
            get
            {
                return _bottomThumb;
            }
        }

        protected Thumb LeftThumb
        {
            get
            {
                return _leftThumb;
            }
        }

        protected Thumb RightThumb
        {
            get
            {
                return _rightThumb;
            }
        }
        
        protected Thumb TopRightThumb
        {
            get
            {
                return _topRightThumb;
            }
        }

        protected Thumb BottomLeftThumb
        {
            get
            {
                return _bottomLeftThumb;
            }
        }

        protected Thumb TopLeftThumb
        {
            get
            {
                return _topLeftThumb;
            }
        }

        protected IntPtr WindowHandle
        {
            get
            {
                return _windowHandle;
            }
        }

        static double GetMax(params double[] values)
        {
            // Throws if called with no values; every caller here passes three.
            return values.Max();
        }

        /// <summary>
        /// Calculates the new size of the window, limited to the allowed range.
        /// </summary>
        /// <param name="delta">Change in size requested by user via UI</param>
        /// <param name="actualSize">Current size of the window</param>
        /// <param name="minSize">Minimum allowed window size</param>
        /// <param name="maxSize">Maximum allowed window size</param>
        /// <returns>Size after the user requested change.</returns>
        static double GetNewSize(double delta, double actualSize, double minSize, double maxSize)
        {
            // Callers sign the delta so that a negative value grows the size. Example: actual 500
            // with delta -20 gives 520; with minSize 300, a delta of 250 gives 250, which is
            // clamped up to 300. The minimum is checked first, so if minSize exceeds maxSize the
            // minimum wins.
            var desiredHeight = actualSize - delta;

            if (desiredHeight < minSize)
            {
                return minSize;
            }

            if (desiredHeight > maxSize)
            {
                return maxSize;
            }

            return desiredHeight;
        }

        protected virtual void OnDecoratorLoaded(object sender, RoutedEventArgs e)
        {
            // Each part is cast directly, so a part of another Thumb type throws
            // InvalidCastException; a missing part yields null and is skipped below.
            _topThumb = (WindowResizeThumb)GetTemplateChild("PART_TopThumb");
            _bottomThumb = (WindowResizeThumb)GetTemplateChild("PART_BottomThumb");
            _leftThumb = (WindowResizeThumb)GetTemplateChild("PART_LeftThumb");
            _rightThumb = (WindowResizeThumb)GetTemplateChild("PART_RightThumb");
            _topRightThumb = (WindowResizeThumb)GetTemplateChild("PART_TopRightThumb");
            _bottomLeftThumb = (WindowResizeThumb)GetTemplateChild("PART_BottomLeftThumb");
            _topLeftThumb = (WindowResizeThumb)GetTemplateChild("PART_TopLeftThumb");
            _bottomRightThumb = (WindowResizeThumb)GetTemplateChild("PART_BottomRightThumb");

            if(_bottomThumb != null)
                _bottomThumb.DragDelta += OnBottomThumbOnDragDelta;

            if (_topThumb != null)
                _topThumb.DragDelta += OnTopThumbOnDragDelta;

            if (_leftThumb != null)
                _leftThumb.DragDelta += OnLeftThumbOnDragDelta;

            if (_rightThumb != null)
                _rightThumb.DragDelta += OnRightThumbOnDragDelta;

            if (_topLeftThumb != null)
                _topLeftThumb.DragDelta += OnTopLeftThumbOnDragDelta;

            if (_topRightThumb != null)
                _topRightThumb.DragDelta += OnTopRightThumbOnDragDelta;
            
            if (_bottomLeftThumb != null)
                _bottomLeftThumb.DragDelta += OnBottomLeftThumbOnDragDelta;

            if (_bottomRightThumb != null)
                _bottomRightThumb.DragDelta += OnBottomRightThumbOnDragDelta;

            // DragStarted and DragCompleted are hooked for every found thumb, separately from the
            // per-thumb DragDelta handlers above.
            AttachThumbs();

            // The thumbs stay wired even if no window is found; in that case the handle stays zero
            // and no WindowState handler is added.
            _window = ViewUtilities.GetWindow(this);

            if (_window == null)
            {
                return;
            }

            _windowHandle = new WindowInteropHelper(_window).Handle;
            _windowStateChangeAnchor = _window.AddPropertyChangedHandler(Window.WindowStateProperty, WindowStateChanged);
        }

        void AttachThumbs()
        {
            foreach (var thumb in AllThumbs)
            {
                thumb.DragStarted += OnResizeDragEnter;
                thumb.DragCompleted += OnResizeDragLeave;
            }
        }

        void DetachThumbs()
        {
            foreach (var thumb in AllThumbs)
            {
                thumb.DragStarted -= OnResizeDragEnter;
                thumb.DragCompleted -= OnResizeDragLeave;
            }
        }

        protected virtual void OnResizeDragEnter(object sender, DragStartedEventArgs e)
        {
            // Sends WM_ENTERSIZEMOVE synchronously so the window's message handlers see a sizing
            // loop start, as they would for a native border drag.
            WinApi.Default.SendMessage(_windowHandle, WindowsMessage.WM_ENTERSIZEMOVE, IntPtr.Zero, IntPtr.Zero);
        }

        protected virtual void OnResizeDragLeave(object sender, DragCompletedEventArgs e)
        {
            // Any rectangle still pending from the last drag delta is applied before
            // WM_EXITSIZEMOVE, so the window already has its final size when the end of the sizing
            // loop is reported.
            ProcessLatesWindowRect();
            WinApi.Default.SendMessage(_windowHandle, WindowsMessage.WM_EXITSIZEMOVE, IntPtr.Zero, IntPtr.Zero);
        }

        void WindowStateChanged(object sender, EventArgs e)
        {
            if (_window.WindowState == WindowState.Maximized)
            {
                HideThumbs();
                return;
            }

            RestoreThumbs();
        }

        void RestoreThumbs()
        {
            // ClearValue drops the local Collapsed value, so visibility falls back to whatever the
            // template or style sets instead of being forced to Visible.
            foreach (var thumb in AllThumbs)
                thumb.ClearValue(VisibilityProperty);
        }

        void HideThumbs()
        {
            foreach (var thumb in AllThumbs)
                thumb.Visibility = Visibility.Collapsed;
        }

        protected virtual void OnDecoratorUnloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors OnDecoratorLoaded, removing the same handlers from the same thumb fields.
            if (_bottomThumb != null)
                _bottomThumb.DragDelta -= OnBottomThumbOnDragDelta;

            if (_topThumb != null)
                _topThumb.DragDelta -= OnTopThumbOnDragDelta;

            if (_leftThumb != null)
                _leftThumb.DragDelta -= OnLeftThumbOnDragDelta;

            if (_rightThumb != null)
                _rightThumb.DragDelta -= OnRightThumbOnDragDelta;

            if (_topLeftThumb != null)
                _topLeftThumb.DragDelta -= OnTopLeftThumbOnDragDelta;

            if (_topRightThumb != null)
                _topRightThumb.DragDelta -= OnTopRightThumbOnDragDelta;

            if (_bottomLeftThumb != null)
                _bottomLeftThumb.DragDelta -= OnBottomLeftThumbOnDragDelta;

            if (_bottomRightThumb != null)
                _bottomRightThumb.DragDelta -= OnBottomRightThumbOnDragDelta;

            DetachThumbs();

            if (_windowStateChangeAnchor != null)
            {
                // Ends the WindowState subscription made on load.
                _windowStateChangeAnchor.Dispose();
            }
        }

        protected virtual void OnLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth;
            double newLeft;

            var windowRect = WindowRect;

            // Left edge: the right edge stays fixed. Dragging left gives a negative
            // HorizontalChange, which GetNewSize turns into a wider window, with newLeft moved
            // left by the same amount.
            ChangeWidth(e.HorizontalChange, fixLeft: false, rect: windowRect, newLeft: out newLeft, newWidth: out newWidth);

            SetWindowPosition(x: newLeft, y: windowRect.Top, width: newWidth, height: windowRect.Bottom - windowRect.Top);
        }

        protected virtual void OnBottomThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newHeight;
            double newTop;

            var windowRect = WindowRect;

            // Bottom edge: the change is negated because dragging down gives a positive
            // VerticalChange, which must grow the height; the top stays fixed.
            ChangeHeight(-e.VerticalChange, true, windowRect, out newTop, out newHeight);

            SetWindowPosition(windowRect.Left, newTop, windowRect.Right - windowRect.Left, newHeight);
        }

        protected virtual void OnTopThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newHeight;
            double newTop;

            var windowRect = WindowRect;

            // Top edge: dragging up gives a negative VerticalChange, which grows the height, and
            // newTop moves up so the bottom stays fixed.
            ChangeHeight(e.VerticalChange, false, windowRect, out newTop, out newHeight);

            SetWindowPosition(windowRect.Left, newTop, windowRect.Right - windowRect.Left, newHeight);
        }

        protected virtual void OnBottomRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var windowRect = WindowRect;

            // Starting from the current bounds means an axis that SizingMode leaves out keeps its
            // position and size.
            var left = windowRect.Left;
            var width = windowRect.Width;
            var top = windowRect.Top;
            var height = windowRect.Height;

            switch (SizingMode)
            {
                case SizingMode.None:
                    // Nothing is moved or resized in this mode.
                    return;

                case SizingMode.Vertical:
                    ChangeHeight(-e.VerticalChange, true, windowRect, out top, out height);
                    break;

                case SizingMode.Horizontal:
                    ChangeWidth(-e.HorizontalChange, true, windowRect, out left, out width);
                    break;

                case SizingMode.Both:
                    ChangeHeight(-e.VerticalChange, true, windowRect, out top, out height);
                    ChangeWidth(-e.HorizontalChange, true, windowRect, out left, out width);
                    break;

                default:
                    // Only the four defined modes are handled; any other value throws.
                    throw new ArgumentOutOfRangeException(SizingMode.ToString());
            }

            SetWindowPosition(left, top, width, height);
        }

        protected virtual void OnBottomLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth, newLeft, newHeight, newTop;

            var windowRect = WindowRect;

            // Bottom-left corner: the height grows downward from a fixed top, and the width grows
            // leftward with the right edge fixed.
            ChangeHeight(-e.VerticalChange, true, windowRect, out newTop, out newHeight);

            ChangeWidth(e.HorizontalChange, fixLeft: false, rect: windowRect, newLeft: out newLeft, newWidth: out newWidth);

            SetWindowPosition(newLeft, newTop, newWidth, newHeight);
        }

        protected virtual void OnTopRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth, newLeft, newHeight, newTop;

            var windowRect = WindowRect;

            // Top-right corner: the top moves with the bottom fixed, and the width grows rightward
            // from a fixed left edge.
            ChangeHeight(e.VerticalChange, false, windowRect, out newTop, out newHeight);

            ChangeWidth(-e.HorizontalChange, fixLeft: true, rect: windowRect, newLeft: out newLeft, newWidth: out newWidth);

            SetWindowPosition(newLeft, newTop, newWidth, newHeight);
        }

        protected virtual void OnTopLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth;
            double newLeft;

            double newHeight;
            double newTop;

            var windowRect = WindowRect;

            // Top-left corner: both top and left move, so the bottom-right corner stays where it
            // is.
            ChangeHeight(e.VerticalChange, false, windowRect, out newTop, out newHeight);

            ChangeWidth(e.HorizontalChange, fixLeft: false, rect: windowRect, newLeft: out newLeft, newWidth: out newWidth);

            SetWindowPosition(newLeft, newTop, newWidth, newHeight);
        }

        protected virtual void OnRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            double newWidth;
            double newLeft;

            var windowRect = WindowRect;

            // Right edge: the change is negated so dragging right grows the width; the left edge
            // stays fixed.
            ChangeWidth(-e.HorizontalChange, true, windowRect, out newLeft, out newWidth);

            SetWindowPosition(newLeft, windowRect.Top, newWidth, windowRect.Bottom - windowRect.Top);
        }

        void SetWindowPosition(double x, double y, double width, double height)
        {
            // Switches SizeToContent to Manual before any size is applied, so from then on the
            // window's size comes from these drags rather than from its content.
            if (_window != null && _window.SizeToContent != System.Windows.SizeToContent.Manual)
            {
                _window.SizeToContent = System.Windows.SizeToContent.Manual;
            }

            // With controlled content only the size is passed on; the computed position is
            // discarded and the window itself is not moved here.
            if (ControlledResizableContent != null && IsSizeControlled)
            {
                var size = new Size(width, height);

                ControlledResizableContent.AdjustContentSize(size, true);

                return;
            }

            _latestWindowRect = new Rect(x, y, width, height);

            // Applying is deferred at Input priority. The queued callback reads whatever rectangle
            // is pending when it runs, so callbacks queued after the first find nothing and
            // return.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(ProcessLatesWindowRect));
        }

        void ProcessLatesWindowRect()
        {
            if(_latestWindowRect.HasValue == false)
                return;

            var windowRect = _latestWindowRect.Value;

            // Cleared before the call, so a later queued callback or the DragCompleted flush does
            // not apply the same rectangle again.
            _latestWindowRect = null;

            // Sets position and size in one call, using the device-pixel values worked out by
            // ChangeHeight and ChangeWidth, converted to integers.
            WinApi.SetWindowPos(_windowHandle, IntPtr.Zero, windowRect.X.ToInt(), windowRect.Y.ToInt(),
                                windowRect.Width.ToInt(), windowRect.Height.ToInt(),
                                SizingPositioningFlags.None);
        }
        
        /// <summary>
        /// Changes the height delta. fixTop indicates whether the top edge of the
        /// window stays in place. For example, resizing a window from the bottom 
        /// thumb will pass true, while resizing from the top thumb will pass false.
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="fixTop"></param>
        /// <param name="newTop"></param>
        /// <param name="newHeight"></param>
        void ChangeHeight(double delta, bool fixTop, Rect rect, out double newTop, out double newHeight)
        {
            // The Graphics object is created only to read the window's DPI and is disposed right
            // after.
            using (var graphics = Graphics.FromHwnd(_windowHandle))
            {
                // Limits are in device-independent units and are scaled to pixels to match the
                // native bounds. Example: at 144 DPI a minimum of 300 becomes 450.
                var minHeight = MinWindowHeight * graphics.DpiY / 96;
                var maxHeight = MaxWindowHeight * graphics.DpiY / 96;
                var actualHeight = rect.Height;

                newHeight = GetNewSize(delta, actualHeight, minHeight, maxHeight);

                // When the top is not fixed, the bottom edge is kept: top 100, height 500 and new
                // height 520 give newTop 80.
                newTop = fixTop ? rect.Top : rect.Top + actualHeight - newHeight;
            }
        }

        /// <summary>
        /// Changes the width delta. fixLeft indicates whether the left edge of the
        /// window stays in place. For example, resizing a window from the right edge
        /// will pass true, while resizing from the left edge will pass false
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="fixLeft"></param>
        /// <param name="newLeft"></param>
        /// <param name="newWidth"></param>
        void ChangeWidth(double delta, bool fixLeft, Rect rect, out double newLeft, out double newWidth)
        {
            using (var graphics = Graphics.FromHwnd(_windowHandle))
            {
                // Uses the same DPI scaling as ChangeHeight, with the horizontal DPI.
                var minWidth = MinWindowWidth * graphics.DpiX / 96;
                var maxWidth = MaxWindowWidth * graphics.DpiX / 96;
                var actualWidth = rect.Width;

                newWidth = GetNewSize(delta, actualWidth, minWidth, maxWidth);

                // When the left is not fixed, the right edge is kept: left 200, width 600 and new
                // width 550 give newLeft 250.
                newLeft = fixLeft ? rect.Left : rect.Left + actualWidth - newWidth;
            }
        }
    }
}
