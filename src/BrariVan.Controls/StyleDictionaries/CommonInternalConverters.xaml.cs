/*
 * Declares static keys for looking up converter resources. Each key is built from the
 * CommonConverters type, not this class, plus a string id. ComponentResourceKey values compare
 * equal when both the type and the id match, so a resource defined under that pair resolves
 * through these fields.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	internal class CommonInternalConverters
	{
		/// <summary>
		/// Does nothing, because every key is static.
		/// </summary>
		public CommonInternalConverters()
		{
		}

		public static readonly System.Windows.ResourceKey ObjectToNullableConverterConverterKey = new System.Windows.ComponentResourceKey(typeof(CommonConverters), "ObjectToNullableConverter");
		public static readonly System.Windows.ResourceKey UtcTimeToCompositeDateConverterKey = new System.Windows.ComponentResourceKey(typeof(CommonConverters), "UtcTimeToCompositeDateConverter");
		public static readonly System.Windows.ResourceKey ItemsSourceConverterKey = new System.Windows.ComponentResourceKey(typeof(CommonConverters), "ItemsSourceConverter");
		public static readonly System.Windows.ResourceKey HiddenOrCollapsedVisibilityConverterKey = new System.Windows.ComponentResourceKey(typeof(CommonConverters), "HiddenOrCollapsedVisibilityConverter");
		public static readonly System.Windows.ResourceKey ItemToCollectionConverterKey = new System.Windows.ComponentResourceKey(typeof(CommonConverters), "ItemToCollectionConverter");
	}
}
