/*
 * Computes the y coordinate and height that centre an adorner vertically over the adorned element,
 * following the adorner's VerticalAlignment.
 */
using System.Windows;

namespace BrariVan.Controls.Adorner
{
	internal class CenterYDimensionCalculator : IOneDimensionCalculator
	{
		private readonly double _offsetY;
		private readonly ILayoutTweaker _layoutTweaker;

		public CenterYDimensionCalculator(double offsetY, ILayoutTweaker layoutTweaker)
		{
			_layoutTweaker = layoutTweaker;
			_offsetY = offsetY;
		}

		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				// When fitting, GetLength returns the adorned element's full height, so the
				// adorner starts at its top edge and the offset is ignored.
				return 0;
			}
			switch (adorner.VerticalAlignment)
			{
				case VerticalAlignment.Top:
					return _offsetY;

				case VerticalAlignment.Bottom:
					double height = adorner.DesiredSize.Height;
					return adornedElement.ActualSize.Height - height + _offsetY;

				case VerticalAlignment.Center:
				case VerticalAlignment.Stretch:
					height = adorner.DesiredSize.Height;
					// Stretch is treated like Center. For example, adorned height 80, adorner
					// height 20 and offset 5 give 40 - 10 + 5 = 35.
					return (adornedElement.ActualSize.Height/2) - (height/2) + _offsetY;

				default:
					// Any alignment not listed yields 0, without adding the offset.
					return default(double);
			}
		}

		public double GetLength(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				return adornedElement.ActualSize.Height;
			}
			return adorner.DesiredSize.Height;
		}
	}
}
