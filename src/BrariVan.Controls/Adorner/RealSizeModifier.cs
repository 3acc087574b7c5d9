using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	///     Modifies real size of input size to proper value, that can be supported by adorned element
	/// </summary>
	internal class RealSizeModifier : ISizeModifier
	{
		private readonly ILayoutTweaker _yTweaker;
		private readonly ILayoutTweaker _xTweaker;
		private readonly IUiElementLayout _adorner;

		public RealSizeModifier(IUiElementLayout adorner, ILayoutTweaker xTweaker, ILayoutTweaker yTweaker)
		{
			_adorner = adorner;
			_xTweaker = xTweaker;
			_yTweaker = yTweaker;
		}

		public Size Modify(Size inputSize)
		{
			// Keeps the adorner's current explicit size on any axis that is not fitted to length.
			var adornerCurrentSize = _adorner.RealSize;
			if (_xTweaker.FitToLength)
			{
				adornerCurrentSize.Width = inputSize.Width;
			}

			if (_yTweaker.FitToLength)
			{
				adornerCurrentSize.Height = inputSize.Height;
			}

			return adornerCurrentSize;
		}
	}
}
