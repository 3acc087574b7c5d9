using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Shared resources for AmountBoxes.
	/// </summary>
	public static class CommonAmountBoxes
	{
		/// <summary>
		/// Keyed on CommonTextBoxes rather than this class, so the resource must be defined under
		/// that owner type.
		/// </summary>
		public static readonly ResourceKey EmbeddedAmountBoxStyleKey = new ComponentResourceKey(typeof(CommonTextBoxes), "EmbeddedAmountBoxStyle");
	}
}
