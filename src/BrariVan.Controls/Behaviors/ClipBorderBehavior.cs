/*
 * Clips an element to a rounded rectangle whose corner radii come from CornerRadius, which
 * defaults to 3 on every corner. The clip is first built on Loaded, which also starts SizeChanged
 * tracking, and is rebuilt whenever the size or the radius changes. A radius set before attach is
 * picked up on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVan.Common;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class ClipBorderBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof (CornerRadius), typeof (ClipBorderBehavior), new FrameworkPropertyMetadata(new CornerRadius(3), FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));
		
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += AssociatedObjectOnLoaded;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
			AssociatedObject.SizeChanged -= AssociatedObjectOnSizeChanged;
			base.OnDetaching();
		}

		static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var clipBorderBehavior = dependencyObject as ClipBorderBehavior;
			if(clipBorderBehavior == null || clipBorderBehavior.AssociatedObject == null)
			{
				return;
			}
			UpdateClipArea(clipBorderBehavior.AssociatedObject, (CornerRadius) dependencyPropertyChangedEventArgs.NewValue);
		}

		static void UpdateClipArea(FrameworkElement associatedObject, CornerRadius radius)
		{
			Guard.ArgumentIsNotNull(radius, "radius");

			var objectSize = new Size(associatedObject.ActualWidth, associatedObject.ActualHeight);

			// Only one left radius and one right radius are supported: top and bottom of each side
			// must match, else NotSupportedException is thrown, also from the size and property
			// callbacks.
			if(!radius.BottomLeft.Equals(radius.TopLeft) || !radius.BottomRight.Equals(radius.TopRight))
			{
				throw new NotSupportedException();
			}

			// Equal sides use one rounded rectangle; for 3,3,3,3 on a 100x20 element the clip is a
			// 100x20 rectangle with radius 3.
			if(radius.TopLeft.Equals(radius.TopRight))
			{
				associatedObject.Clip = new RectangleGeometry(new Rect(objectSize)) {RadiusX = radius.TopLeft, RadiusY = radius.TopRight};
				return;
			}

			// combine geometries to get a rounded effect for the right and left borders with combined radius. left = [TopLeft]; right = [TopRight].
			var combinedGeometryGroup = new GeometryGroup { FillRule = FillRule.Nonzero };
			// Each half is narrowed by TopLeft+1 and clamped at 0 for tiny elements. Example:
			// width 100, TopLeft 4, TopRight 8 gives two 95-wide rectangles, the left at x 0
			// rounded by 4 and the right at x 5 rounded by 8; their Nonzero union spans 0 to 100.
			var mySize = new Size {Height = objectSize.Height, Width = Math.Max(0, objectSize.Width - radius.TopLeft - 1)};
			combinedGeometryGroup.Children.Add(new RectangleGeometry(new Rect(mySize)) { RadiusX = radius.TopLeft, RadiusY = radius.TopLeft });
			combinedGeometryGroup.Children.Add(new RectangleGeometry(new Rect(new Point(radius.TopLeft + 1, 0), mySize)) { RadiusX = radius.TopRight, RadiusY = radius.TopRight });
			associatedObject.Clip = combinedGeometryGroup;
		}

		private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			UpdateClipArea(AssociatedObject, CornerRadius);
			// Size tracking starts only after the first clip has been built.
			AssociatedObject.SizeChanged += AssociatedObjectOnSizeChanged;
		}

		private void AssociatedObjectOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
		{
			UpdateClipArea(AssociatedObject, CornerRadius);
		}
	}
}
