using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Static class, used to define style keys referring to different time controls used by different controls.
	/// </summary>
	public static class CommonTimeControls
	{
		/// <summary>
		/// The key is built from the type passed here and this id string. A dictionary entry
		/// matches only when it uses the same type and id.
		/// </summary>
		public static readonly ResourceKey CompactTimeControlStyleKey = new ComponentResourceKey(typeof(CommonButtons), "CompactTimeControlStyle");
		public static readonly ResourceKey EmbeddedTimeControlStyleKey = new ComponentResourceKey(typeof(CommonButtons), "EmbeddedTimeControlStyle");
	}
}
