/*
 * Computes the horizontal coordinate and width of an adorner that is placed to the right of its
 * adorned element.
 */
namespace BrariVan.Controls.Adorner
{
	internal class RightXDimensionCalculator : IOneDimensionCalculator
	{
		private readonly ILayoutTweaker _layoutTweaker;
		private readonly double _offsetX;

		public RightXDimensionCalculator(double offsetX, ILayoutTweaker layoutTweaker)
		{
			_offsetX = offsetX;
			_layoutTweaker = layoutTweaker;
		}

		/// <summary>
		/// Ignores the adorner's own size; for example, an element 100 wide with an offset of 5
		/// gives 105.
		/// </summary>
		public double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			// Places the adorner just right of the adorned element, shifted by the offset.
			return adornedElement.ActualSize.Width + _offsetX;
		}

		public double GetLength(IUiElementLayout adorner, IUiElementLayout adornedElement)
		{
			// With FitToLength set, the adorner takes the adorned element's actual width;
			// otherwise it keeps its own desired width, so a 40-wide adorner beside a 100-wide
			// element stays 40.
			if (_layoutTweaker.FitToLength)
			{
				return adornedElement.ActualSize.Width;
			}
			return adorner.DesiredSize.Width;
		}
	}
}
