namespace BrariVan.Controls.Adorner
{
	/// <summary>
	/// Says whether the adorner takes the adorned element's length on one axis.
	/// </summary>
	internal interface ILayoutTweaker
	{
		bool FitToLength { get; }
	}
}
