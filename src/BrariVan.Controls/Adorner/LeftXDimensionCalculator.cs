/*
 * Places the adorner to the left of the adorned element. The width used is negated, so the
 * adorner's right edge lands on x = 0, then the offset is added; for example, desired width 50
 * with offset -5 gives x = -55. The width used is the adorned element's width when fitting.
 */
namespace BrariVan.Controls.Adorner
{
	internal class LeftXDimensionCalculator : IOneDimensionCalculator
	{
		private readonly ILayoutTweaker _layoutTweaker;
		private readonly double _offsetX;

		public LeftXDimensionCalculator(double offsetX, ILayoutTweaker layoutTweaker)
		{
			_offsetX = offsetX;
			_layoutTweaker = layoutTweaker;
		}

		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				return -adornedElement.ActualSize.Width + _offsetX;
			}
			return -adorner.DesiredSize.Width + _offsetX;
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
