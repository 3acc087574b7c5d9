using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Drawing;

namespace BrariVan.Controls.ScrollViewer
{
    /// <summary>
    ///     This Decorator is used to scroll through a set of controls. This class supports horizontal and vertical scrolling.
    ///     To use this class, simply please wrap any controls within a <see cref="ScrollableContent" />.
    ///     See https://msdn.microsoft.com/en-us/library/system.windows.controls.primitives.iscrollinfo(v=vs.110).aspx
    ///     See https://msdn.microsoft.com/en-us/library/ms750456(v=vs.110).aspx
    ///
    /// </summary>
    public class ScrollableContent : Decorator, IScrollInfo
    {
        private const double LineOffset = 16.0;
        private const int MouseMultiplier = 3;

        private readonly ScrollData _scrollData = new ScrollData();

        public bool CanHorizontallyScroll
        {
            get => _scrollData.CanHorizontallyScroll;

            set
            {
                if (_scrollData.CanHorizontallyScroll == value)
                {
                    return;
                }

                _scrollData.CanHorizontallyScroll = value;
                InvalidateMeasure();
            }
        }

        public bool CanVerticallyScroll
        {
            get => _scrollData.CanVerticallyScroll;

            set
            {
                if (_scrollData.CanVerticallyScroll == value)
                {
                    return;
                }

                _scrollData.CanVerticallyScroll = value;
                InvalidateMeasure();
            }
        }

        public double ExtentHeight => _scrollData.Extent.Height;

        public double ExtentWidth => _scrollData.Extent.Width;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double HorizontalOffset => _scrollData.ComputedOffset.X;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Controls.ScrollViewer ScrollOwner
        {
            get => _scrollData.ScrollOwner;

            set => _scrollData.ScrollOwner = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double VerticalOffset => _scrollData.ComputedOffset.Y;

        public double ViewportHeight => _scrollData.Viewport.Height;

        public double ViewportWidth => _scrollData.Viewport.Width;

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + LineOffset);
        }

        public void LineLeft()
        {
            SetHorizontalOffset(HorizontalOffset - LineOffset);
        }

        public void LineRight()
        {
            SetHorizontalOffset(HorizontalOffset + LineOffset);
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - LineOffset);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + LineOffset * MouseMultiplier);
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(HorizontalOffset - LineOffset * MouseMultiplier);
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(HorizontalOffset + LineOffset * MouseMultiplier);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - LineOffset * MouseMultiplier);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return MakeVisible(visual, rectangle, true);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth);
        }

        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - ViewportHeight);
        }

        /// <summary>
        ///     See https://msdn.microsoft.com/en-us/library/system.windows.vector(v=vs.110).aspx
        ///     A System.Windows.Vector represents a two-dimensional mathematical vector.
        ///     System.Windows.Vector has many applications.
        ///     For example, you can think of a format:
        ///     relative position, velocity, an acceleration,
        ///     force, displacement, scaled offset, and so on.
        /// </summary>
        /// <param name="offset"></param>
        public void SetHorizontalOffset(double offset)
        {
            // NaN throws here; negative values become 0 before comparing or storing.
            var validatedOffset = ValidateInputOffset(offset, nameof(HorizontalOffset));

            // Skipping near-equal values avoids an arrange pass for a scroll that would not move
            // anything.
            if (_scrollData.Offset.X.IsCloseTo(validatedOffset))
            {
                return;
            }

            // Vector is a struct, so the copy is edited and written back; assigning X on the
            // property would not compile.
            var scrollOffset = _scrollData.Offset;

            scrollOffset.X = validatedOffset;

            _scrollData.Offset = scrollOffset;

            InvalidateArrange();
        }

        public void SetVerticalOffset(double offset)
        {
            var validatedOffset = ValidateInputOffset(offset, nameof(VerticalOffset));

            if (_scrollData.Offset.Y.IsCloseTo(validatedOffset))
            {
                return;
            }

            var scrollOffset = _scrollData.Offset;

            scrollOffset.Y = validatedOffset;

            _scrollData.Offset = scrollOffset;

            InvalidateArrange();
        }

        internal static double CoerceOffset(double offset, double extent, double viewport)
        {
            const double position = 0d;

            if (offset > extent - viewport)
            {
                offset = extent - viewport;
            }

            if (offset < position)
            {
                offset = position;
            }

            return offset;
        }

        /// <summary>
        ///     To minimize scrolling, check to see if any part of the child is in view and what side it is over the "line".
        ///     There are 3 possible cases:
        ///     The child is completely in view (no scroll possible).
        ///     The child is above or to the left of the scroll view. We want to calculate the distance between the two
        ///     controls so we can minimum scroll to bring it into view
        ///     The child is below or to the right of the scroll view. in this case we want to calculate
        ///     our target line so the child lines up with the bottom or side of the scroll view
        /// </summary>
        /// <returns>The new offset.</returns>
        internal static double ComputeScrollOffsetWithMinimalScroll(
            double topView,
            double bottomView,
            double topChild,
            double bottomChild)
        {
            // Each axis is handled alone: top and bottom stand for left and right when called for
            // X.
            var fUp = topChild.LessThan(topView) && bottomChild.LessThan(bottomView);
            var fDown = bottomChild.GreaterThan(bottomView) && topChild.GreaterThan(topView);
            var fLarger = bottomChild - topChild > bottomView - topView;

            // Handle Cases:
            // 1) Complete in View
            // 2) Larger than view (put top in view)
            // 3) Off top
            // 4) Off Bottom
            if (fUp && !fLarger)
            {
                return topChild;
            }

            // This case is when we're already up and it's too big to scroll.
            if (fDown & fLarger)
            {
                return topChild;
            }

            // Already fully in view, or covering the view on both sides: keep the current offset.
            if (!fUp && !fDown)
            {
                return topView;
            }
            // Off the bottom and fitting: align bottom edges. Example: view 0..100, child 150..180
            // gives 80.
            return bottomChild - (bottomView - topView);
        }

        internal static double ValidateInputOffset(double offset, string parameterName)
        {
            if (offset.IsNaN())
            {
                throw new ArgumentOutOfRangeException(parameterName);
            }

            // Verify the passed parameter is a finite number greater than 0. NaN is not valid;
            // it causes TranslateTransform.put_Y to throw an invalid argument exception and
            // crash the app (so check here). The only other value that's invalid for a scroll
            // viewer is negative, which can happen if the app is RTL.
            offset = Math.Max(0, offset);

            // Return validated result.
            return offset;
        }

        internal Rect MakeVisible(Visual? visual, Rect rectangle, bool throwOnError)
        {
            // Only descendants can be brought into view; anything else returns Rect.Empty without
            // scrolling.
            var fOK = !rectangle.IsEmpty && visual != null && visual != this && IsAncestorOf(visual);
            if (!fOK)
            {
                return Rect.Empty;
            }

            // Compute the child's rect relative to (0,0) in our coordinate space.
            rectangle = visual!.TransformToAncestor(this).TransformBounds(rectangle);

            if (throwOnError || !rectangle.IsEmpty)
            {
                // Initialize the viewport.
                var viewRect = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);

                // Compute the offset to the new top left of the viewport.
                rectangle.X += viewRect.X;
                rectangle.Y += viewRect.Y;
                var newX = ComputeScrollOffsetWithMinimalScroll(
                    viewRect.Left,
                    viewRect.Right,
                    rectangle.Left,
                    rectangle.Right);
                var newY = ComputeScrollOffsetWithMinimalScroll(
                    viewRect.Top,
                    viewRect.Bottom,
                    rectangle.Top,
                    rectangle.Bottom);
                // The new offsets are requested before clamping; the actual position is coerced
                // during the next arrange.
                SetHorizontalOffset(newX);
                SetVerticalOffset(newY);

                // The intersection uses the requested offsets, not the coerced ones, so near the
                // content end the returned rectangle can differ from what is shown.
                viewRect.X = newX;
                viewRect.Y = newY;

                // Compute the visible rectangle.
                rectangle.Intersect(viewRect);
                if (throwOnError)
                {
                    // Throw-on-error can't have error, so we return the rect
                    // Find the part of the visual that was visible, relative to the viewport.
                    rectangle.X -= viewRect.X;
                    rectangle.Y -= viewRect.Y;

                    return rectangle;
                }

                if (!rectangle.IsEmpty)
                {
                    // We can now ASSUME that throw on error is FALSE !!!
                    // Find the part of the visual that was visible, relative to the viewport.
                    rectangle.X -= viewRect.X;
                    rectangle.Y -= viewRect.Y;
                }
            }

            return rectangle;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var children = VisualChildrenCount;
            // Arrange updates the viewport with the final size and recomputes the coerced offsets
            // before the child is placed with them.
            VerifyScrollData(arrangeSize, _scrollData.Extent);
            if (children <= 0)
            {
                return arrangeSize;
            }

            var child = GetVisualChild(0) as UIElement;
            if (child == null)
            {
                return arrangeSize;
            }

            // The child is shifted by the negative offset so that the scrolled region lands at the
            // origin; the layout clip hides the rest.
            var rcChild = new Rect(child.DesiredSize)
            {
                X = -HorizontalOffset,
                Y = -VerticalOffset
            };
            // The child is never arranged smaller than the viewport, so it fills the available
            // area when its content is small.
            rcChild.Width = Math.Max(rcChild.Width, arrangeSize.Width);
            rcChild.Height = Math.Max(rcChild.Height, arrangeSize.Height);
            child.Arrange(rcChild);

            return arrangeSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var extent = MeasureExtentSize(constraint);

            // The viewport is stored from the constraint; an infinite side is replaced with the
            // extent in VerifyScrollData.
            VerifyScrollData(constraint, extent);

            // allow derived classes to modify the content's metadata
            // let the content know the size constraints we are working with
            extent = MeasureDesiredViewboxSize(extent);

            // The desired size is capped by the constraint so that an unbounded child extent does
            // not make this element request more room than offered.
            extent.Width = Math.Min(constraint.Width, extent.Width);
            extent.Height = Math.Min(constraint.Height, extent.Height);

            return extent;
        }

        /// <summary>
        ///     Returns initial measure size for <see cref="IScrollInfo.CanHorizontallyScroll" />
        ///     and <see cref="IScrollInfo.CanVerticallyScroll" /> to MeasureOverride.
        /// </summary>
        /// <param name="constraint"></param>
        protected virtual Size MeasureExtentSize(Size constraint)
        {
            var size = new Size();
            // in order to allow us to get as big as we wanted, if we have a child,
            // give it constraint of infinity in the direction of scroll. This will
            // cause many controls to size to their max0, so we can get huge sizes.
            if (VisualChildrenCount <= 0)
            {
                return size;
            }

            var childConstraint = constraint;

            if (CanHorizontallyScroll)
            {
                // Infinity on a scrollable axis lets the child report its full size, which becomes
                // the scroll extent.
                childConstraint.Width = double.PositiveInfinity;
            }

            if (CanVerticallyScroll)
            {
                childConstraint.Height = double.PositiveInfinity;
            }

            size = base.MeasureOverride(childConstraint);

            return size;
        }

        /// <summary>
        ///     Returns the size of the child to present to the user.
        /// </summary>
        /// <param name="extentSize"></param>
        protected virtual Size MeasureDesiredViewboxSize(Size extentSize)
        {
            return extentSize;
        }

        /// <param name="layoutSlotSize">size of this element</param>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Clipping to RenderSize keeps the child, arranged at negative offsets, from drawing
            // outside this element.
            return new RectangleGeometry(new Rect(RenderSize));
        }

        private bool CoerceOffsets()
        {
            var offset = new Vector(
                CoerceOffset(_scrollData.Offset.X, ExtentWidth, ViewportWidth),
                CoerceOffset(_scrollData.Offset.Y, ExtentHeight, ViewportHeight));

            // Returns true when the coerced offset did not change, letting the caller skip
            // notifying the owner.
            var fHasSameValue = _scrollData.ComputedOffset.IsCloseTo(offset);
            _scrollData.ComputedOffset = offset;
            return fHasSameValue;
        }

        private void VerifyScrollData(Size viewport, Size extent)
        {
            // An infinite viewport side means no limit on that axis, so it is set to the extent
            // and scrolling on it becomes 0.
            if (double.IsInfinity(viewport.Width))
            {
                viewport.Width = extent.Width;
            }

            if (double.IsInfinity(viewport.Height))
            {
                viewport.Height = extent.Height;
            }

            // The non-short-circuit & makes CoerceOffsets run even when sizes changed, so
            // ComputedOffset is always refreshed.
            var fHasSameValue = viewport.IsCloseTo(_scrollData.Viewport) & extent.IsCloseTo(_scrollData.Extent);
            _scrollData.Viewport = viewport;
            _scrollData.Extent = extent;

            if (fHasSameValue & CoerceOffsets())
            {
                return;
            }

            // The owning ScrollViewer is told to re-read extent, viewport and offsets so its
            // scroll bars follow.
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        private class ScrollData
        {
            /// <summary>
            /// Offset holds the requested position; ComputedOffset holds it clamped to the extent
            /// and is what the public offsets report.
            /// </summary>
            public Vector ComputedOffset { get; set; }
            public Size Extent { get; set; }
            public System.Windows.Controls.ScrollViewer ScrollOwner { get; set; }
            public Size Viewport { get; set; }
            public bool CanHorizontallyScroll { get; set; }
            public bool CanVerticallyScroll { get; set; }
            public Vector Offset { get; set; }
        }
    }
}
