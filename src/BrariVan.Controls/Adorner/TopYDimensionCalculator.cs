namespace BrariVan.Controls.Adorner
{
	internal class TopYDimensionCalculator : IOneDimensionCalculator
	{
		private readonly ILayoutTweaker _layoutTweaker;
		private readonly double _offsetY;

		public TopYDimensionCalculator(double offsetY, ILayoutTweaker layoutTweaker)
		{
			_offsetY = offsetY;
			_layoutTweaker = layoutTweaker;
		}

		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			if (_layoutTweaker.FitToLength)
			{
				// Places the adorner entirely above: its bottom edge meets the element's top edge
				// before the offset is applied.
				return -adornedElement.ActualSize.Height + _offsetY;
			}
			return -adorner.DesiredSize.Height + _offsetY;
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
