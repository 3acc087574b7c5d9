using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// A class that provides information about the available space in each direction
    /// </summary>
    public class UIElementPosition
    {


        /// <summary>
        /// The position of the screen on which the element is located at the moment
        /// </summary>
        public Rect CurrentScreenSize { get; private set; }

        /// <summary>
        /// The element associated with this position
        /// </summary>
        public UIElement UIElement { get; private set; }

        /// <summary>
        /// The absolute position of the element relative to the top left point of the main monitor.
        /// </summary>
        public Rect AbsoluteScreenPosition { get; private set; }

        /// <summary>
        /// The position of the element relative to the top left point of the screen.
        /// </summary>
        public Rect ScreenPosition { get; private set; }

        /// <summary>
        /// Available space from the left side of the element to the edge of the screen
        /// </summary>
        public double SpaceToLeft { get { return ScreenPosition.Left; } }

        /// <summary>
        /// Available space from the right side of the element to the edge of the screen
        /// </summary>
        public double SpaceToRight { get { return CurrentScreenSize.Width - ScreenPosition.Right; } }

        /// <summary>
        /// Available space from the upper side of the element to the edge of the screen
        /// </summary>
        public double SpaceAbove { get { return ScreenPosition.Top; } }

        /// <summary>
        /// Available space from the lower side of the element to the edge of the screen
        /// </summary>
        public double SpaceBelow { get { return CurrentScreenSize.Height - ScreenPosition.Bottom; } }

        /// <summary>
        /// Initializes the position of the element
        /// </summary>
        /// <param name="target">Target element</param>
        public UIElementPosition(UIElement target)
        {
            // Values are captured once here and don't follow the element when it moves. Both
            // rectangles are in DIPs before subtracting. For example, a monitor origin of 1920,0
            // and an element at 2000,100 give a ScreenPosition of 80,100.
            UIElement = target;
            AbsoluteScreenPosition = CalculateAbsoluteScreenPositionInDIP(target);
            CurrentScreenSize = DetermineCurrentScreenAndSize(target);

            var posInScreen = new Point(
                AbsoluteScreenPosition.X - CurrentScreenSize.X,
                AbsoluteScreenPosition.Y - CurrentScreenSize.Y);

            ScreenPosition = new Rect(posInScreen, AbsoluteScreenPosition.Size);
        }

        /// <summary>
        /// PointToScreen returns device pixels, and TransformFromDevice turns them into DIPs. At
        /// 150% scaling, 300 px becomes 200. RenderSize is already in DIPs. The element must be
        /// shown in a window, or there is no presentation source.
        /// </summary>
        private Rect CalculateAbsoluteScreenPositionInDIP(UIElement target)
        {
            var presentationSource = PresentationSource.FromVisual(target);
            var pointTopLeft = target.PointToScreen(new Point(0, 0));
            var position = new Rect(presentationSource.CompositionTarget.TransformFromDevice.Transform(pointTopLeft), target.RenderSize);
            return position;
        }

        /// <summary>
        /// The monitor is chosen by the element's top-left corner, so an element spanning two
        /// monitors is measured against the one holding that corner. Monitor bounds are pixels
        /// scaled by the element's matrix.
        /// </summary>
        private Rect DetermineCurrentScreenAndSize(UIElement target)
        {
            Matrix currentMatrix = PresentationSource.FromVisual(target).CompositionTarget.TransformFromDevice;

            var currentMonitor = GarlaTro.UI.Utility.Screen.FromPoint(target.PointToScreen(new Point(0, 0)));

            // The int casts drop fractional DIPs from the monitor size.
            var height = (int)(currentMonitor.Bounds.Size.Height * currentMatrix.M11);
            var width = (int)(currentMonitor.Bounds.Size.Width * currentMatrix.M22);

            var point = currentMatrix.Transform(new Point(currentMonitor.Bounds.X, currentMonitor.Bounds.Y));
            var size = new Size(width, height);

            return new Rect(point, size);
        }
    }
}
