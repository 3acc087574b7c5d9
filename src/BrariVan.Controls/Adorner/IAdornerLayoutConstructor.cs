using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	/// Measures and arranges an adorner's child; a PositionX or PositionY other than NaN fixes that
	/// coordinate.
	/// </summary>
	internal interface IAdornerLayoutConstructor
	{
		double PositionX { get; set; }
		double PositionY { get; set; }
		Size Measure(Size constraint);
		Rect Arrange();
	}
}
