/*
 * A templated content control that draws a speech bubble inside its parent Popup, choosing a side
 * of the popup's target that fits on screen and pointing an arrow at it. OnApplyTemplate finds the
 * popup and the four named template parts and hooks the popup's custom placement. Each time the
 * popup is placed, CustomPopupPlacementCallback asks a SpeechBubbleLocator for a location, then
 * MeasureAndArrangeCanvas grows the canvas to hold the content plus the arrow and positions both.
 * The locator is rebuilt whenever either position list changes, and arrow sizes come from the
 * template parts, so placement needs the template applied first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.ScreenManagement;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	[TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
	[TemplatePart(Name = "PART_Container", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_Arrow", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "PART_DiagonalArrow", Type = typeof(FrameworkElement))]
	public class SpeechBubble : ContentControl
	{
		public static readonly DependencyProperty UsePositionsProperty;

		public static readonly DependencyProperty SkipPositionsProperty;

		public static readonly DependencyPropertyKey ActualPlacementPropertyKey;

		public static readonly DependencyProperty ArrowOffsetNearTheCornerProperty;

		public static readonly DependencyProperty ArrowOffsetToPopupCenterProperty;

		public static readonly DependencyProperty DiagonalArrowOffsetToPopupCenterProperty;

		private Popup _popup;

		private FrameworkElement _container;

		private Canvas _canvas;

		private FrameworkElement _arrow;

		private FrameworkElement _diagonalArrow;

		private SpeechBubbleLocator _locator;

		/// <summary>
		/// Built afresh on each read from the current sizes of the two arrow parts and the offset
		/// properties, so the parts must already be found; the diagonal length has
		/// DiagonalArrowOffsetToPopupCenter taken off the part's height.
		/// </summary>
		private ArrowDrawing ArrowDrawing
		{
			get
			{
				return new ArrowDrawing
				{
					Length = _arrow.Height,
					Thickness = _arrow.Width,
					DiagonalArrowLength = _diagonalArrow.Height - DiagonalArrowOffsetToPopupCenter,
					DiagonalArrowThickness = _diagonalArrow.Width,
					OffsetNearTheCorner = ArrowOffsetNearTheCorner,
					OffsetToPopupCenter = ArrowOffsetToPopupCenter
				};
			}
		}

		/// <summary>
		/// Placements to try first, in the given order; groups are expanded by SpeechBubbleLocator.
		/// </summary>
		[TypeConverter(typeof(SpeechBubblePlacementConverter))]
		public SpeechBubblePlacement[] UsePositions
		{
			get
			{
				return (SpeechBubblePlacement[])GetValue(UsePositionsProperty);
			}
			set
			{
				SetValue(UsePositionsProperty, value);
			}
		}

		/// <summary>
		/// Placements or groups to leave out of the search; any overlap with UsePositions makes the
		/// rebuilt locator throw as soon as the value is set.
		/// </summary>
		[TypeConverter(typeof(SpeechBubblePlacementConverter))]
		public SpeechBubblePlacement[] SkipPositions
		{
			get
			{
				return (SpeechBubblePlacement[])GetValue(SkipPositionsProperty);
			}
			set
			{
				SetValue(SkipPositionsProperty, value);
			}
		}

		/// <summary>
		/// Read-only outside this class; set to the placement chosen by the latest placement pass
		/// and left unchanged when nothing fits.
		/// </summary>
		public SpeechBubblePlacement ActualPlacement
		{
			get
			{
				return (SpeechBubblePlacement)GetValue(ActualPlacementPropertyKey.DependencyProperty);
			}
			private set
			{
				SetValue(ActualPlacementPropertyKey, value);
			}
		}

		public double ArrowOffsetNearTheCorner
		{
			get
			{
				return (double)GetValue(ArrowOffsetNearTheCornerProperty);
			}
			set
			{
				SetValue(ArrowOffsetNearTheCornerProperty, value);
			}
		}

		public double ArrowOffsetToPopupCenter
		{
			get
			{
				return (double)GetValue(ArrowOffsetToPopupCenterProperty);
			}
			set
			{
				SetValue(ArrowOffsetToPopupCenterProperty, value);
			}
		}

		public double DiagonalArrowOffsetToPopupCenter
		{
			get
			{
				return (double)GetValue(DiagonalArrowOffsetToPopupCenterProperty);
			}
			set
			{
				SetValue(DiagonalArrowOffsetToPopupCenterProperty, value);
			}
		}

		static SpeechBubble()
		{
			UsePositionsProperty = DependencyProperty.Register("UsePositions", typeof(SpeechBubblePlacement[]), typeof(SpeechBubble), new PropertyMetadata(UsePositionsChanged));
			SkipPositionsProperty = DependencyProperty.Register("SkipPositions", typeof(SpeechBubblePlacement[]), typeof(SpeechBubble), new PropertyMetadata(SkipPositionsChanged));
			ActualPlacementPropertyKey = DependencyProperty.RegisterReadOnly("ActualPlacement", typeof(SpeechBubblePlacement), typeof(SpeechBubble), new PropertyMetadata());
			ArrowOffsetNearTheCornerProperty = DependencyProperty.Register("ArrowOffsetNearTheCorner", typeof(double), typeof(SpeechBubble), new PropertyMetadata());
			ArrowOffsetToPopupCenterProperty = DependencyProperty.Register("ArrowOffsetToPopupCenter", typeof(double), typeof(SpeechBubble), new PropertyMetadata());
			DiagonalArrowOffsetToPopupCenterProperty = DependencyProperty.Register("DiagonalArrowOffsetToPopupCenter", typeof(double), typeof(SpeechBubble), new PropertyMetadata());
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpeechBubble), new FrameworkPropertyMetadata(typeof(SpeechBubble)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A Popup ancestor is required here, since _popup is used right after the search.
			this.TryFindParent<Popup>(out _popup);
			_popup.Placement = PlacementMode.Custom;
			// The handler is added to any callback already set; a multicast delegate with a return
			// value yields the last handler's result, so the placements computed here are the ones
			// the popup uses.
			_popup.CustomPopupPlacementCallback = (CustomPopupPlacementCallback)Delegate.Combine(_popup.CustomPopupPlacementCallback, new CustomPopupPlacementCallback((Size size, Size targetSize, Point offset) => CustomPopupPlacementCallback(offset)));
			UpdateLocator();
			// Each part must match exactly one descendant by name, since FindChildOfType uses
			// Single and throws otherwise.
			_canvas = this.FindChildOfType<Canvas>("PART_Canvas");
			_container = this.FindChildOfType<FrameworkElement>("PART_Container");
			_arrow = this.FindChildOfType<FrameworkElement>("PART_Arrow");
			_diagonalArrow = this.FindChildOfType<FrameworkElement>("PART_DiagonalArrow");
			_popup.Opened += delegate
			{
				_canvas.Visibility = Visibility.Hidden;
				_canvas.Visibility = Visibility.Visible;
			};
		}

		private static void UsePositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SpeechBubble)d).UpdateLocator();
		}

		private static void SkipPositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SpeechBubble)d).UpdateLocator();
		}

		private void UpdateLocator()
		{
			_locator = new SpeechBubbleLocator(UsePositions, SkipPositions);
		}

		/// <summary>
		/// Runs when WPF places the popup. The target's top-left is taken in screen pixels via
		/// PointToScreen, and the locator works from that and the container's rendered size; with
		/// no fitting location an empty array is returned and ActualPlacement keeps its old value.
		/// </summary>
		private CustomPopupPlacement[] CustomPopupPlacementCallback(Point targetOffset)
		{
			Size renderSize = _container.RenderSize;
			Point point = _popup.PlacementTarget.PointToScreen(default(Point));
			Rect target = new Rect(point, _popup.PlacementTarget.RenderSize);
			SpeechBubbleLocation speechBubbleLocation = _locator.GetLocation(renderSize, target, targetOffset, ArrowDrawing);
			if (speechBubbleLocation == null)
			{
				return new CustomPopupPlacement[0];
			}
			ActualPlacement = speechBubbleLocation.Placement;
			Rect rect = MeasureAndArrangeCanvas(speechBubbleLocation, renderSize, ArrowDrawing);
			IScreen screen = Screen.FromPoint(point);
			// The canvas rectangle is in device-independent units of 1/96 inch and is scaled to
			// the target screen's DPI, e.g. X = 100 at 144 DPI becomes 150.
			rect.X = rect.X / 96 * screen.DpiX;
			rect.Y = rect.Y / 96 * screen.DpiY;
			// The canvas is sized to the rectangle, which includes the arrow, and UpdateLayout
			// forces a synchronous layout so the new size takes effect within this placement call.
			_canvas.Width = rect.Width;
			_canvas.Height = rect.Height;
			_canvas.UpdateLayout();
			return new CustomPopupPlacement[1]
			{
				new CustomPopupPlacement(rect.Location, PopupPrimaryAxis.None)
			};
		}

		/// <summary>
		/// Starts from the content rectangle at the chosen coordinate and grows it toward whichever
		/// side the arrow hangs out of. On the left or top side the rectangle moves back and the
		/// container is pushed in by the arrow's offset, e.g. an arrow at X = -12 moves the
		/// rectangle 12 left, widens it by the visible length and puts the container at left 12
		/// with the arrow at 0.
		/// </summary>
		private Rect MeasureAndArrangeCanvas(SpeechBubbleLocation location, Size content, ArrowDrawing arrowDrawing)
		{
			Rect result = new Rect(location.Coordinate, content);
			Point containerOffset = new Point(0.0, 0.0);
			bool isDiagonal = IsUseDiagonalArrow(location);
			int rotationAngle = SpeechArrowLocator.GetRotationAngle(location.Placement);
			Point arrowLocation = SpeechArrowLocator.GetLocation(location.Placement, arrowDrawing, content);
			if (arrowLocation.X <= 0.0)
			{
				result.X += arrowLocation.X;
				result.Width += (isDiagonal ? arrowDrawing.DiagonalArrowVisibleWidth : arrowDrawing.VisibleLength);
				containerOffset.X = 0.0 - arrowLocation.X;
				arrowLocation.X = 0.0;
			}
			else if (arrowLocation.X >= content.Width)
			{
				// On the right or bottom side the container stays at 0 and only the size grows; a
				// straight arrow is placed back from the far edge by VisibleLength plus
				// OffsetToPopupCenter, while a diagonal arrow keeps its computed point.
				result.Width += (isDiagonal ? arrowDrawing.DiagonalArrowVisibleWidth : arrowDrawing.VisibleLength);
				if (!isDiagonal)
				{
					arrowLocation.X = result.Width - arrowDrawing.VisibleLength - arrowDrawing.OffsetToPopupCenter;
				}
			}
			if (arrowLocation.Y <= 0.0)
			{
				result.Y += arrowLocation.Y;
				result.Height += (isDiagonal ? arrowDrawing.DiagonalArrowVisibleHeight : arrowDrawing.VisibleLength);
				containerOffset.Y = 0.0 - arrowLocation.Y;
				arrowLocation.Y = 0.0;
			}
			else if (arrowLocation.Y >= content.Height)
			{
				result.Height += (isDiagonal ? arrowDrawing.DiagonalArrowVisibleHeight : arrowDrawing.VisibleLength);
				if (!isDiagonal)
				{
					arrowLocation.Y = result.Height - arrowDrawing.VisibleLength - arrowDrawing.OffsetToPopupCenter;
				}
			}
			// The diagonal part turns with a render transform, which leaves its layout size alone;
			// the straight part turns with a layout transform, so at 90 or 270 degrees its
			// laid-out width and height swap.
			FrameworkElement frameworkElement = (isDiagonal ? _diagonalArrow : _arrow);
			if (isDiagonal)
			{
				frameworkElement.RenderTransform = new RotateTransform(rotationAngle);
			}
			else
			{
				frameworkElement.LayoutTransform = new RotateTransform(rotationAngle);
			}
			// Only corner placements get a nudge: right corners move left by half the diagonal
			// thickness, left corners do the same and also move right by its visible width, and
			// top corners move down by its visible height; every other placement gets 0 for both.
			double left = ((location.Placement == SpeechBubblePlacement.BottomRightCorner || location.Placement == SpeechBubblePlacement.TopRightCorner) ? (0.0 - arrowDrawing.DiagonalArrowThickness / 2.0) : ((location.Placement == SpeechBubblePlacement.BottomLeftCorner || location.Placement == SpeechBubblePlacement.TopLeftCorner) ? (0.0 - arrowDrawing.DiagonalArrowThickness / 2.0 + arrowDrawing.DiagonalArrowVisibleWidth) : 0.0));
			double top = ((location.Placement == SpeechBubblePlacement.TopRightCorner || location.Placement == SpeechBubblePlacement.TopLeftCorner) ? arrowDrawing.DiagonalArrowVisibleHeight : 0.0);
			SwitchVisibleArrow(isDiagonal);
			Canvas.SetTop(frameworkElement, arrowLocation.Y + top);
			Canvas.SetLeft(frameworkElement, arrowLocation.X + left);
			Canvas.SetTop(_container, containerOffset.Y);
			Canvas.SetLeft(_container, containerOffset.X);
			return result;
		}

		/// <summary>
		/// True for placements whose bits all lie inside the Corners group value.
		/// </summary>
		private bool IsUseDiagonalArrow(SpeechBubbleLocation location)
		{
			return SpeechBubblePlacement.Corners.HasFlag(location.Placement);
		}

		/// <summary>
		/// Only one arrow part shows at a time; the other is Hidden, so it keeps its layout space.
		/// </summary>
		private void SwitchVisibleArrow(bool isDiagonal)
		{
			if (isDiagonal)
			{
				_arrow.Visibility = Visibility.Hidden;
				_diagonalArrow.Visibility = Visibility.Visible;
				return;
			}
			_diagonalArrow.Visibility = Visibility.Hidden;
			_arrow.Visibility = Visibility.Visible;
		}
	}
}
