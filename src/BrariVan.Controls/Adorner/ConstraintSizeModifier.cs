using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	///     Modifies constraint size based on some criteria, that determine whether adorner should use length of adorned
	///     element, current element or whatever
	/// </summary>
	internal class ConstraintSizeModifier : ISizeModifier
	{
		private readonly ILayoutTweaker _yTweaker;
		private readonly ILayoutTweaker _xTweaker;
		private readonly IUiElementLayout _adornedElement;

		public ConstraintSizeModifier(IUiElementLayout adornedElement, ILayoutTweaker xTweaker, ILayoutTweaker yTweaker)
		{
			_adornedElement = adornedElement;
			_xTweaker = xTweaker;
			_yTweaker = yTweaker;
		}

		public Size Modify(Size inputSize)
		{
			// Only shrinks the constraint down to the adorned element's actual size and never
			// enlarges it.
			if (_xTweaker.FitToLength)
			{
				inputSize.Width = inputSize.Width > _adornedElement.ActualSize.Width ? _adornedElement.ActualSize.Width : inputSize.Width;
			}

			if (_yTweaker.FitToLength)
			{
				inputSize.Height = inputSize.Height > _adornedElement.ActualSize.Height ? _adornedElement.ActualSize.Height : inputSize.Height;
			}

			return inputSize;
		}
	}
}
