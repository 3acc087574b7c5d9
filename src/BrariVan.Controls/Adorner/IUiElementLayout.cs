using System.Windows;

namespace BrariVan.Controls.Adorner
{
	/// <summary>
	/// The layout of an element as the adorner calculators read and set it: desired, explicit
	/// (real) and actual sizes, alignments, and its measure and arrange passes.
	/// </summary>
	internal interface IUiElementLayout
	{
		Size DesiredSize { get; }
		Size RealSize { get; set; }
		Size ActualSize { get; }
		HorizontalAlignment HorizontalAlignment { get; }
		VerticalAlignment VerticalAlignment { get; }
		void Measure(Size constraint);
		void Arrange(Rect position);
	}
}
