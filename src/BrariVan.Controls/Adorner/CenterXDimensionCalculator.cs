/*
 * Computes the x coordinate and width that centre an adorner horizontally over the adorned
 * element, following the adorner's HorizontalAlignment.
 */
using System.Windows;

namespace BrariVan.Controls.Adorner
{
	internal class CenterXDimensionCalculator : IOneDimensionCalculator
	{
		private readonly double _offsetX;
		private readonly ILayoutTweaker _layoutTweaker;

		public CenterXDimensionCalculator(double offsetX, ILayoutTweaker layoutTweaker)
		{
			_layoutTweaker = layoutTweaker;
			_offsetX = offsetX;
		}

		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				// When fitting, GetLength returns the adorned element's full width, so the adorner
				// starts at its left edge and the offset is ignored.
				return 0;
			}

			switch (adorner.HorizontalAlignment)
			{
				case HorizontalAlignment.Left:
					return _offsetX;

				case HorizontalAlignment.Right:
					double width = adorner.DesiredSize.Width;
					return adornedElement.ActualSize.Width - width + _offsetX;

				case HorizontalAlignment.Center:
				case HorizontalAlignment.Stretch:
					width = adorner.DesiredSize.Width;
					// Stretch is treated like Center. For example, adorned width 100, adorner
					// width 40 and offset 0 give 50 - 20 = 30.
					return (adornedElement.ActualSize.Width/2) - (width/2) + _offsetX;

				default:
					// Any alignment not listed yields 0, without adding the offset.
					return default(double);
			}
		}

		public double GetLength(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				return adornedElement.ActualSize.Width;
			}
			return adorner.DesiredSize.Width;
		}
	}
}
