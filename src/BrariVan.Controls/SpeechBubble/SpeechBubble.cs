/*
 * Shows content in a popup as a speech bubble whose arrow points at the popup's placement target,
 * and picks a side or corner that fits on screen. OnApplyTemplate finds the enclosing popup and
 * the template parts, then switches the popup to custom placement so that every positioning pass
 * runs through CustomPopupPlacementCallback. That callback measures DPI and content scale and asks
 * a SpeechBubbleLocator, built from UsePositions and SkipPositions, for a location.
 * MeasureAndArrangeCanvas then grows the canvas to make room for the straight or diagonal arrow
 * and positions the arrow and the container inside it. The last location found is kept, so a later
 * resize of the container can re-arrange the canvas without a new placement pass.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.UI.Utility;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Container", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Arrow", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DiagonalArrow", Type = typeof(FrameworkElement))]
    public class SpeechBubble : ContentControl
    {
        static readonly ILog Logger = LogManager.GetLogger<SpeechBubble>();

        /// <summary>
        /// Preferred placements in priority order; the locator expands any groups. Changing the
        /// value rebuilds the locator, which rejects a value that overlaps SkipPositions.
        /// </summary>
        public static readonly DependencyProperty UsePositionsProperty = DependencyProperty.Register(nameof(UsePositions), typeof(SpeechBubblePlacement[]), typeof(SpeechBubble), new PropertyMetadata(UsePositionsChanged));

        /// <summary>
        /// Placements to exclude. Unless the list includes TheRest, every placement not listed here
        /// stays available as a fallback after UsePositions.
        /// </summary>
        public static readonly DependencyProperty SkipPositionsProperty = DependencyProperty.Register(nameof(SkipPositions), typeof(SpeechBubblePlacement[]), typeof(SpeechBubble), new PropertyMetadata(SkipPositionsChanged));

        /// <summary>
        /// This is registered under the same name as its wrapper,
        /// ActualPlacement. Only this key can set it, and the placement callback is what sets it.
        /// </summary>
        public static readonly DependencyPropertyKey ActualPlacementPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ActualPlacement), typeof(SpeechBubblePlacement), typeof(SpeechBubble), new PropertyMetadata());

        /// <summary>
        /// Distance of the straight arrow from a corner, passed into the arrow drawing that both
        /// placement and canvas arrangement use.
        /// </summary>
        public static readonly DependencyProperty ArrowOffsetNearTheCornerProperty = DependencyProperty.Register(nameof(ArrowOffsetNearTheCorner), typeof(double), typeof(SpeechBubble), new PropertyMetadata());

        internal static readonly DependencyProperty ArrowOffsetToPopupCenterProperty = DependencyProperty.Register(nameof(ArrowOffsetToPopupCenter), typeof(double), typeof(SpeechBubble), new PropertyMetadata());

        /// <summary>
        /// Subtracted from the diagonal arrow part's height to give the diagonal arrow length used
        /// in measuring.
        /// </summary>
        internal static readonly DependencyProperty DiagonalArrowOffsetToPopupCenterProperty = DependencyProperty.Register(nameof(DiagonalArrowOffsetToPopupCenter), typeof(double), typeof(SpeechBubble), new PropertyMetadata());

        /// <summary>
        /// The enclosing popup found in OnApplyTemplate; its placement callback drives all
        /// positioning.
        /// </summary>
        Popup _popup;
        FrameworkElement _container;
        Canvas _canvas;
        FrameworkElement _arrow;
        FrameworkElement _diagonalArrow;

        /// <summary>
        /// Rebuilt once when the template is applied and again whenever UsePositions or
        /// SkipPositions change.
        /// </summary>
        SpeechBubbleLocator _locator;
        /// <summary>
        /// The last location found by the placement callback. It stays null until one succeeds, and
        /// ContainerSizeChanged does nothing while it is null.
        /// </summary>
        SpeechBubbleLocation _location;

        static SpeechBubble()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SpeechBubble),
                new FrameworkPropertyMetadata(typeof(SpeechBubble))
            );
        }

        #region Public Properties

        /// <summary>
        /// The converter lets the array be written as text in markup.
        /// </summary>
        [TypeConverter(typeof(SpeechBubblePlacementConverter))]
        public SpeechBubblePlacement[] UsePositions
        {
            get => (SpeechBubblePlacement[]) GetValue(UsePositionsProperty);
            set => SetValue(UsePositionsProperty, value);
        }

        [TypeConverter(typeof(SpeechBubblePlacementConverter))]
        public SpeechBubblePlacement[] SkipPositions
        {
            get => (SpeechBubblePlacement[]) GetValue(SkipPositionsProperty);
            set => SetValue(SkipPositionsProperty, value);
        }

        public SpeechBubblePlacement ActualPlacement
        {
            get => (SpeechBubblePlacement) GetValue(ActualPlacementPropertyKey.DependencyProperty);
            private set => SetValue(ActualPlacementPropertyKey, value);
        }

        public double ArrowOffsetNearTheCorner
        {
            get => (double) GetValue(ArrowOffsetNearTheCornerProperty);
            set => SetValue(ArrowOffsetNearTheCornerProperty, value);
        }

        internal double ArrowOffsetToPopupCenter
        {
            get => (double) GetValue(ArrowOffsetToPopupCenterProperty);
            set => SetValue(ArrowOffsetToPopupCenterProperty, value);
        }

        internal double DiagonalArrowOffsetToPopupCenter
        {
            get => (double) GetValue(DiagonalArrowOffsetToPopupCenterProperty);
            set => SetValue(DiagonalArrowOffsetToPopupCenterProperty, value);
        }

        #endregion Public Properties

        /// <summary>
        /// Built fresh on every access from the current part sizes, so the template parts found in
        /// OnApplyTemplate must exist first. The straight arrow's Height is its length and its
        /// Width is its thickness.
        /// </summary>
        ArrowDrawing ArrowDrawing => new ArrowDrawing
        {
            Length = _arrow.Height,
            Thickness = _arrow.Width,
            DiagonalArrowLength = _diagonalArrow.Height - DiagonalArrowOffsetToPopupCenter,
            DiagonalArrowThickness = _diagonalArrow.Width,
            OffsetNearTheCorner = ArrowOffsetNearTheCorner,
            OffsetToPopupCenter = ArrowOffsetToPopupCenter
        };

        #region Framework Override   

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Every later step here uses _popup, so the control has to sit inside a Popup.
            this.TryFindParent(out _popup);
            _popup.Placement = PlacementMode.Custom;
            // The popup and target sizes that WPF supplies are ignored; the callback reads the
            // container and target sizes itself.
            _popup.CustomPopupPlacementCallback += (size, targetSize, offset) => CustomPopupPlacementCallback(offset);
            // Makes sure a locator exists even if neither position property was ever set; in that
            // case every placement except the groups and TheRest is allowed.
            UpdateLocator();
            _canvas = this.FindChildOfType<Canvas>("PART_Canvas");
            _container = this.FindChildOfType<FrameworkElement>("PART_Container");
            _arrow = this.FindChildOfType<FrameworkElement>("PART_Arrow");
            _diagonalArrow = this.FindChildOfType<FrameworkElement>("PART_DiagonalArrow");
            // The arrow's position depends on the content size, so a content resize re-arranges
            // the canvas for the last placement.
            _container.SizeChanged += ContainerSizeChanged;
            // Popup dimensions aren't calculated properly the first time it's open
            _popup.Opened += (sender, args) =>
            {
                _canvas.Visibility = Visibility.Hidden;
                _canvas.Visibility = Visibility.Visible;
            };
        }

        #endregion Framework Override

        static void UsePositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (SpeechBubble)d;
            self.UpdateLocator();
        }

        static void SkipPositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (SpeechBubble)d;
            self.UpdateLocator();
        }

        void ContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_location != null)
            {
                // Only the canvas size and its children are updated here; the popup offset stays
                // as computed in the last placement pass.
                var rect = MeasureAndArrangeCanvas(_location, _container.RenderSize, this.ArrowDrawing);
                _canvas.Width = rect.Width;
                _canvas.Height = rect.Height;
            }
        }

        void UpdateLocator()
        {
            _locator = new SpeechBubbleLocator(UsePositions, SkipPositions);
        }

        #region Popup Placement

        CustomPopupPlacement[] CustomPopupPlacementCallback(Point targetOffset)
        {
            // PointToScreen throws when the visual is not connected to a presentation source, so
            // no placement is offered then.
            if (PresentationSource.FromVisual(this) == null)
            {
                return new CustomPopupPlacement[0];
            }

            try
            {
                var container = _container.RenderSize;
                // The target origin is in screen pixels while its size stays in layout units; the
                // locator converts the size using the target screen's DPI.
                var target = _popup.PlacementTarget;
                var targetLocation = target.PointToScreen(new Point());
                var targetRect = new Rect(targetLocation, _popup.PlacementTarget.RenderSize);
                var contentScale = GetContentScale();
                // A null location means that no allowed placement fits in the working area of the
                // screen.
                _location = _locator.GetLocation(container, targetRect, targetOffset, this.ArrowDrawing, contentScale.X, contentScale.Y);
                if (_location == null)
                {
                    return new CustomPopupPlacement[0];
                }

                ActualPlacement = _location.Placement;
                var canvas = MeasureAndArrangeCanvas(_location, container, this.ArrowDrawing);

                //Changes from the popup coordinates to the screen coordinates 
                var screen = Screen.FromPoint(targetLocation);
                // MeasureAndArrangeCanvas works in 96-DPI units, and this converts the position to
                // device pixels: X 20 on a 144-DPI screen becomes 30. Width and height stay in
                // layout units because they size the canvas.
                canvas.X = canvas.X / 96d * screen.DpiX;
                canvas.Y = canvas.Y / 96d * screen.DpiY;
                _canvas.Width = canvas.Width;
                _canvas.Height = canvas.Height;
                // Runs layout right away, so the canvas has its new size before the offset is
                // returned to the popup.
                _canvas.UpdateLayout();

                // The offset also carries any scale applied to the content, as measured by
                // GetContentScale.
                var offset = new Point(canvas.Location.X * contentScale.X, canvas.Location.Y * contentScale.Y);
                return new[] {new CustomPopupPlacement(offset, PopupPrimaryAxis.None)};
            }
            catch (Exception e)
            {
                // On any failure the popup gets no custom placement, and the exception does not
                // escape the placement pass.
                Logger.Warn("Exception on popup placement calculation", e);
                return new CustomPopupPlacement[0];
            }
        }

        /// <summary>
        /// Maps the container's origin and its far corner (width, height) to the screen, converts
        /// that pixel span to 96-DPI units and divides it by the layout size. A 200-wide container
        /// spanning 300 px on a 144-DPI screen gives 300 × 96 / 144 / 200 = 1.0; an added 1.5×
        /// transform would give 1.5. The DPI comes from the placement target's screen, and a
        /// zero-size container yields NaN or infinity.
        /// </summary>
        Point GetContentScale()
        {
            var dimension = _container.RenderSize;
            var topLeftCorner = new Point(dimension.Width, dimension.Height);
            var topLeftContentCorner = _container.PointToScreen(new Point());
            var topRightContentCorner = _container.PointToScreen(topLeftCorner);
            var screen = Screen.FromPoint(_popup.PlacementTarget.PointToScreen(new Point()));
            var scaleX = (topRightContentCorner - topLeftContentCorner).X * (96d / screen.DpiX) / dimension.Width;
            var scaleY = (topRightContentCorner - topLeftContentCorner).Y * (96d / screen.DpiY) / dimension.Height;
            return new Point(scaleX, scaleY);
        }

        #endregion Popup Placement

        #region Canvas Setup

        /// <summary>
        /// Turns a location for the content into the rectangle of the whole canvas (content plus
        /// arrow), in the same units as location.Coordinate, and positions the arrow and the
        /// container inside it. arrowSpaceOnPopup is the arrow's position relative to the content's
        /// top-left corner. A value at or below zero puts the arrow before the content on that
        /// axis, and a value at or beyond the content size puts it after.
        /// </summary>
        Rect MeasureAndArrangeCanvas(SpeechBubbleLocation location, Size content, ArrowDrawing arrowDrawing)
        {
            var canvasShift = new Point();
            var popupRect = new Rect(location.Coordinate, content);
            var useDiagonalArrow = IsUseDiagonalArrow(location);
            var rotationAngle = SpeechArrowLocator.GetRotationAngle(location.Placement);
            var arrowSpaceOnPopup = SpeechArrowLocator.GetLocation(location.Placement, arrowDrawing, content); //extra space for arrow
            // Arrow on the left: the rectangle moves left by the arrow's offset and widens by the
            // arrow's visible size, and the container moves right by the same offset so that the
            // arrow sits at x 0. An offset of -12 with coordinate X 100 gives rectangle X 88 and
            // container left 12.
            if (arrowSpaceOnPopup.X <= 0d)
            {
                popupRect.X += arrowSpaceOnPopup.X;
                popupRect.Width += useDiagonalArrow ? arrowDrawing.DiagonalArrowVisibleWidth : arrowDrawing.VisibleLength;
                canvasShift.X = -arrowSpaceOnPopup.X;
                arrowSpaceOnPopup.X = 0d;
            }
            else if (arrowSpaceOnPopup.X >= content.Width)
            {
                popupRect.Width += useDiagonalArrow ? arrowDrawing.DiagonalArrowVisibleWidth : arrowDrawing.VisibleLength;
                if (!useDiagonalArrow)
                {
                    arrowSpaceOnPopup.X = popupRect.Width - arrowDrawing.VisibleLength - arrowDrawing.OffsetToPopupCenter;
                }
            }
            
            // The vertical axis gets the same treatment for arrows above or below the content.
            if (arrowSpaceOnPopup.Y <= 0d)
            {
                popupRect.Y += arrowSpaceOnPopup.Y;
                popupRect.Height += useDiagonalArrow ? arrowDrawing.DiagonalArrowVisibleHeight : arrowDrawing.VisibleLength;
                canvasShift.Y = -arrowSpaceOnPopup.Y;
                arrowSpaceOnPopup.Y = 0d;
            }
            else if (arrowSpaceOnPopup.Y >= content.Height)
            {
                popupRect.Height += useDiagonalArrow ? arrowDrawing.DiagonalArrowVisibleHeight : arrowDrawing.VisibleLength;
                if (!useDiagonalArrow)
                {
                    arrowSpaceOnPopup.Y = popupRect.Height - arrowDrawing.VisibleLength - arrowDrawing.OffsetToPopupCenter;
                }
            }

            var visibleArrow = useDiagonalArrow ? _diagonalArrow : _arrow;
            // A render transform does not change the diagonal arrow's layout box, while the
            // straight arrow's layout transform rotates its layout box as well, so a side arrow's
            // width and height swap in layout.
            if (useDiagonalArrow)
            {
                visibleArrow.RenderTransform = new RotateTransform(rotationAngle);
            }
            else
            {                
                visibleArrow.LayoutTransform = new RotateTransform(rotationAngle);
            }

            // Corrections for the diagonal arrow, applied only at corners: right corners move left
            // by half its thickness, left corners also move right by its visible width, and top
            // corners move down by its visible height. Side placements get no shift.
            var horizontalArrowShift = location.Placement == SpeechBubblePlacement.BottomRightCorner || location.Placement == SpeechBubblePlacement.TopRightCorner
                ? -arrowDrawing.DiagonalArrowThickness / 2d
                : location.Placement == SpeechBubblePlacement.BottomLeftCorner || location.Placement == SpeechBubblePlacement.TopLeftCorner
                    ? -arrowDrawing.DiagonalArrowThickness / 2d + arrowDrawing.DiagonalArrowVisibleWidth
                    : 0d;
            var verticalArrowShift = location.Placement == SpeechBubblePlacement.TopRightCorner || location.Placement == SpeechBubblePlacement.TopLeftCorner
                ? arrowDrawing.DiagonalArrowVisibleHeight
                : 0d;

            SwitchVisibleArrow(useDiagonalArrow);
            //re-calculate:arrow alignment || canvas arrangement
            Canvas.SetTop(visibleArrow, arrowSpaceOnPopup.Y + verticalArrowShift);
            Canvas.SetLeft(visibleArrow, arrowSpaceOnPopup.X + horizontalArrowShift);
            // The container is shifted only on an axis where the arrow lies before it; otherwise
            // it stays at the canvas origin.
            Canvas.SetTop(_container, canvasShift.Y);
            Canvas.SetLeft(_container, canvasShift.X);
            return popupRect;
        }

        /// <summary>
        /// Corner placements use the diagonal arrow; the test checks the placement's bits against
        /// the Corners group.
        /// </summary>
        bool IsUseDiagonalArrow(SpeechBubbleLocation location)
        {
            return SpeechBubblePlacement.Corners.HasFlag(location.Placement);
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the unused arrow's layout slot.
        /// </summary>
        void SwitchVisibleArrow(bool isDiagonal)
        {
            if (isDiagonal)
            {
                _arrow.Visibility = Visibility.Hidden;
                _diagonalArrow.Visibility = Visibility.Visible;
            }
            else
            {
                _diagonalArrow.Visibility = Visibility.Hidden;
                _arrow.Visibility = Visibility.Visible;
            }
        }
        #endregion //Canvas setup 

    }    
}
