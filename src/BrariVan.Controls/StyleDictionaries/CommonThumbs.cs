using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Static class, used to define the style keys referring to different thumbs used by different controls.
	/// </summary>
	/// <example>
	/// Sample explicit style lookup in control code behind:
	/// <code>
	/// this.ResizeGrip.Style = (Style)TryFindResource( CommonThumbs.BottomRightCornerResizeThumbStyleKey );
	/// </code>
	/// Example explicit style use in XAML:
	/// <code>
	///	&lt;AssignThumb Style="{StaticResource {x:Static com:CommonThumbs.BottomRightCornerResizeThumbStyleKey}}" BorderThickness="1,0,0,1" /&gt;
	///	</code>
	/// </example>
	public static class CommonThumbs
	{
		/// <summary>
		/// The id differs from the field name by the "StyleKey" suffix, so XAML resource
		/// dictionaries must use "BottomRightCornerResizeThumb" with type CommonThumbs.
		/// </summary>
		public static readonly ResourceKey BottomRightCornerResizeThumbStyleKey = new ComponentResourceKey(typeof(CommonThumbs), "BottomRightCornerResizeThumb");
	}
}
