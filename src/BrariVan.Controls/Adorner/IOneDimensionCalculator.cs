namespace BrariVan.Controls.Adorner
{
	/// <summary>
	/// Works out the adorner's coordinate and length on one axis, relative to the adorned element.
	/// </summary>
	internal interface IOneDimensionCalculator
	{
		double GetCoordinate(IUiElementLayout adorner, IUiElementLayout adornedElement);
		double GetLength(IUiElementLayout adorner, IUiElementLayout adornedElement);
	}
}
