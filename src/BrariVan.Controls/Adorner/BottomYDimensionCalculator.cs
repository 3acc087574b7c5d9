/*
 * Places the adorner directly below the adorned element. Its top edge is at the element's actual
 * height plus the offset; for example, height 30 with offset 4 gives y = 34. Its height is the
 * element's height when fitting, otherwise the adorner's desired height.
 */
namespace BrariVan.Controls.Adorner
{
	internal class BottomYDimensionCalculator : IOneDimensionCalculator
	{
		private readonly ILayoutTweaker _layoutTweaker;
		private readonly double _offsetY;

		public BottomYDimensionCalculator(double offsetY, ILayoutTweaker layoutTweaker)
		{
			_offsetY = offsetY;
			_layoutTweaker = layoutTweaker;
		}

		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			return adornedElement.ActualSize.Height + _offsetY;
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
