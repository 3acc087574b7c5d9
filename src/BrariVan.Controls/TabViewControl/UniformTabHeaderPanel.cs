/*
 * Lays out tab headers in one left-to-right row, measuring each child either at a fixed ChildWidth
 * or at its own desired width. When the combined width exceeds the space available, measure
 * repeats with an equal share per child, and arrange switches to equal slots as well; otherwise
 * each child keeps its width. GetRequiredWidth is the single rule both passes use for a child's
 * width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Controls.TabViewControl
{
	/// If set, tries to make all children of the Panel the same width.
	/// If not, resizes children to fit horizontal space.
	public class UniformTabHeaderPanel : System.Windows.Controls.Panel
	{
		public static readonly DependencyProperty ChildWidthProperty;

		static UniformTabHeaderPanel()
		{
			// NaN marks ChildWidth as unset, and AffectsMeasure makes any change to it trigger a
			// new measure pass.
			ChildWidthProperty = DependencyProperty.Register("ChildWidth", typeof(double), typeof(UniformTabHeaderPanel),
				new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

			// Tab enters the panel once and then moves on, while arrow keys cycle through the
			// headers and wrap from last to first.
			KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(UniformTabHeaderPanel),
				new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));

			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(UniformTabHeaderPanel),
				new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
		}

		public double ChildWidth
		{
			get
			{
				return (double)GetValue(ChildWidthProperty);
			}
			set
			{
				SetValue(ChildWidthProperty, value);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var children = this.Children.Cast<UIElement>().Where(c => c != null).ToArray();
			if (children.Length == 0)
			{
				return new Size(0, 0);
			}

			Size desiredSize;
			var elementConstraintSize = availableSize;
			if (!Double.IsNaN(this.ChildWidth))
			{
				elementConstraintSize.Width = this.ChildWidth;
			}
			desiredSize = this.MeasureChildren(children, elementConstraintSize);

			if (desiredSize.Width > availableSize.Width)
			{
				// Example: 300 available and three children wanting 120, 90 and 150 sum to 360, so
				// each is remeasured at 100. With ChildWidth set, the sum is unchanged, and the
				// Min below clamps it.
				elementConstraintSize.Width = availableSize.Width / children.Length;
				desiredSize = this.MeasureChildren(children, elementConstraintSize);
			}
			// Reports no more than the available width and the full available height when it is finite.
			return new Size(Math.Min(desiredSize.Width, availableSize.Width),
				double.IsInfinity(availableSize.Height) ? desiredSize.Height : availableSize.Height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var children = this.Children.Cast<UIElement>().Where(c => c != null).ToArray();
			if (children.Length == 0)
			{
				return finalSize;
			}

			Rect elementBounds = new Rect();
			// Uses the widths from the last measure; for example widths 80, 100 and 90 fit in 300,
			// placing children at x 0, 80 and 180, while a sum over 300 gives each child 100.
			var fitsInSize = children.Aggregate(0.0, (sum, el) => sum + GetRequiredWidth(el)) <= finalSize.Width;
			if (!fitsInSize)
			{
				elementBounds.Width = finalSize.Width / children.Length;
			}

			foreach (UIElement el in children)
			{
				if (fitsInSize)
				{
					elementBounds.Width = GetRequiredWidth(el);
				}
				elementBounds.Height = finalSize.Height;

				el.Arrange(elementBounds);
				elementBounds.X += elementBounds.Width;
			}
			return finalSize;
		}

		private Size MeasureChildren(UIElement[] children, Size elementConstraintSize)
		{
			Size desiredSize = new Size();
			foreach (UIElement element in children)
			{
				if (element != null)
				{
					element.Measure(elementConstraintSize);
					desiredSize.Width += this.GetRequiredWidth(element);
					desiredSize.Height = Math.Max(desiredSize.Height, element.DesiredSize.Height);
				}
			}
			return desiredSize;
		}

		/// <summary>
		/// Returns ChildWidth when it is set, otherwise the measured width, which already includes
		/// the left and right margin.
		/// </summary>
		private double GetRequiredWidth(UIElement element)
		{
			if (!double.IsNaN(this.ChildWidth))
			{
				return this.ChildWidth;
			}
			return element.DesiredSize.Width;
		}
	}
}
