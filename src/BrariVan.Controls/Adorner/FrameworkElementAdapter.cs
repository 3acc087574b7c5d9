/*
 * Forwards sizes, alignments, Measure and Arrange straight to a wrapped FrameworkElement behind
 * IUiElementLayout. It exposes three distinct sizes: DesiredSize comes from the last measure pass,
 * RealSize is the explicit Width/Height, and ActualSize is the rendered size after arrange.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	///     Adapts framework element to required object
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal class FrameworkElementAdapter : IUiElementLayout
	{
		private readonly FrameworkElement _source;

		public FrameworkElementAdapter(FrameworkElement source)
		{
			_source = source;
		}

		public Size DesiredSize
		{
			get { return _source.DesiredSize; }
		}

		public Size RealSize
		{
			// An unset WPF Width or Height is NaN, so this size can contain NaN.
			get { return new Size(_source.Width, _source.Height); }
			set
			{
				// Writing explicit Width/Height overrides the element's auto-sizing on later
				// layout passes.
				_source.Width = value.Width;
				_source.Height = value.Height;
			}
		}

		public Size ActualSize
		{
			get { return new Size(_source.ActualWidth, _source.ActualHeight); }
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get { return _source.HorizontalAlignment; }
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return _source.VerticalAlignment; }
		}

		public void Measure(Size constraint)
		{
			_source.Measure(constraint);
		}

		public void Arrange(Rect position)
		{
			_source.Arrange(position);
		}
	}
}
