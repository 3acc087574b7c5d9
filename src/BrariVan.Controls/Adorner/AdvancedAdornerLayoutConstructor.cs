/*
 * Measures and arranges an adorner relative to its adorned element. Measure first passes the
 * incoming constraint through the constraint modifier. It then writes a real size derived from
 * that modified constraint onto the adorner before measuring it. Arrange builds a Rect from the
 * two per-axis calculators and arranges the adorner into it. Both the calculators and the
 * pinned-axis path read the adorner's DesiredSize, so Arrange relies on an earlier Measure.
 * PositionX and PositionY start as NaN; giving either a number pins that axis.
 */
using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	///     Advanced version of adorner element placements
	/// </summary>
	internal class AdvancedAdornerLayoutConstructor : IAdornerLayoutConstructor
	{
		private readonly IUiElementLayout _adorner;
		private readonly IUiElementLayout _adornedElement;
		private readonly IOneDimensionCalculator _xDimensionCalculator;
		private readonly IOneDimensionCalculator _yDimensionCalculator;
		private readonly ISizeModifier _constraintModifier;
		private readonly ISizeModifier _realSizeModifier;

		public AdvancedAdornerLayoutConstructor(IUiElementLayout adorner,
		                                        IUiElementLayout adornedElement,
		                                        IOneDimensionCalculator xDimensionCalculator,
		                                        IOneDimensionCalculator yDimensionCalculator,
		                                        ISizeModifier constraintModifier,
		                                        ISizeModifier realSizeModifier)
		{
			_realSizeModifier = realSizeModifier;
			_constraintModifier = constraintModifier;
			_yDimensionCalculator = yDimensionCalculator;
			_xDimensionCalculator = xDimensionCalculator;
			_adornedElement = adornedElement;
			_adorner = adorner;
			// NaN marks the axis as not pinned. It is used instead of 0 because 0 is itself a
			// valid pinned coordinate.
			PositionX = double.NaN;
			PositionY = double.NaN;
		}

		public double PositionX { get; set; }
		public double PositionY { get; set; }

		public Size Measure(Size constraint)
		{
			constraint = _constraintModifier.Modify(constraint);
			// The real size is derived from the already-clamped constraint, so on fit-to-length
			// axes the adorner's explicit size follows the adorned element.
			_adorner.RealSize = _realSizeModifier.Modify(constraint);
			// Measure runs after the real size is set, so DesiredSize reflects that explicit size.
			_adorner.Measure(constraint);
			return _adorner.DesiredSize;
		}

		public Rect Arrange()
		{
			var placement = GetPlacement();
			_adorner.Arrange(placement);
			return placement;
		}

		private Rect GetPlacement()
		{
			double x = GetX();
			double y = GetY();
			double width = GetWidth();
			double height = GetHeight();

			return new Rect(x, y, width, height);
		}

		private double GetX()
		{
			if (!double.IsNaN(PositionX))
			{
				return PositionX;
			}
			return _xDimensionCalculator.GetCoordinate(_adorner, _adornedElement);
		}

		private double GetY()
		{
			if (!double.IsNaN(PositionY))
			{
				return PositionY;
			}
			return _yDimensionCalculator.GetCoordinate(_adorner, _adornedElement);
		}

		private double GetWidth()
		{
			// A pinned axis skips the calculator entirely, including its FitToLength behaviour,
			// and keeps the adorner's measured width.
			if (!double.IsNaN(PositionX))
			{
				return _adorner.DesiredSize.Width;
			}
			return _xDimensionCalculator.GetLength(_adorner, _adornedElement);
		}

		private double GetHeight()
		{
			if (!double.IsNaN(PositionY))
			{
				return _adorner.DesiredSize.Height;
			}
			return _yDimensionCalculator.GetLength(_adorner, _adornedElement);
		}
	}
}
