/*
 * Collects the keys for separator styles, region separators, line shapes and two separator brushes
 * used across the controls library. Most fields create a new ComponentResourceKey from the
 * CommonSeparators type and a string id, so the matching resources must be defined under that same
 * pair. The rest reuse existing key objects, so a lookup through either field finds the same
 * resource.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	public static class CommonSeparators
	{
		// CommonSeparators.xaml
		public static readonly System.Windows.ResourceKey SeparatorBaseKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorBase");
		public static readonly System.Windows.ResourceKey SeparatorHorizontalKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorHorizontal");
		public static readonly System.Windows.ResourceKey SeparatorVerticalKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorVertical");
		public static readonly System.Windows.ResourceKey SeparatorHorizontalFlatKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorHorizontalFlat");
		public static readonly System.Windows.ResourceKey SeparatorVerticalFlatKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorVerticalFlat");
		public static readonly System.Windows.ResourceKey SeparatorHorizontalDottedKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorHorizontalDotted");
		public static readonly System.Windows.ResourceKey SeparatorVerticalDottedKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorVerticalDotted");
		public static readonly System.Windows.ResourceKey SeparatorHorizontalDottedFlatKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorHorizontalDottedFlat");
		public static readonly System.Windows.ResourceKey SeparatorVerticalDottedFlatKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "SeparatorVerticalDottedFlat");
		
		public static readonly System.Windows.ResourceKey HorizontalRegionSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "HorizontalRegionSeparator");
		/// <summary>
		/// Unlike the ids around it, this id itself ends in "Key", so the defining dictionary must
		/// use "AutobahnHorizontalSeparatorKey" as the id for the lookup to match.
		/// </summary>
		public static readonly System.Windows.ResourceKey AutobahnHorizontalSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "AutobahnHorizontalSeparatorKey");
		
		/// <summary>
		/// These two fields hold the very key objects from CommonThemes rather than new keys scoped
		/// to CommonSeparators, so the brushes resolve from wherever the theme defines them.
		/// Reading them here runs the CommonThemes static initializer first.
		/// </summary>
		public static readonly System.Windows.ResourceKey SeparatorLine1BrushKey = CommonThemes.SeparatorLine1BrushKey;
		public static readonly System.Windows.ResourceKey SeparatorLine2BrushKey = CommonThemes.SeparatorLine2BrushKey;
		
		public static readonly System.Windows.ResourceKey HorizontalDottedRegionSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "HorizontalDottedRegionSeparator");
		public static readonly System.Windows.ResourceKey VerticalRegionSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "VerticalRegionSeparator");
		public static readonly System.Windows.ResourceKey VerticalDottedRegionSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "VerticalDottedRegionSeparator");
		public static readonly System.Windows.ResourceKey HorisontalDottedSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "HorisontalDottedSeparator");
		public static readonly System.Windows.ResourceKey HorizontalLineKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "HorizontalLine");
		/// <summary>
		/// These fields alias the flat keys declared above. Static field initializers run in
		/// textual order, so they must stay below SeparatorHorizontalFlatKey and
		/// SeparatorVerticalFlatKey, or they would copy null. A style defined under a flat key is
		/// therefore also found through these names.
		/// </summary>
		public static readonly System.Windows.ResourceKey HorizontalLineSeparatorKey = SeparatorHorizontalFlatKey;
		public static readonly System.Windows.ResourceKey VerticalLineSeparatorKey = SeparatorVerticalFlatKey;
		/// <summary>
		/// The bar, grid and double-line separator keys each carry their own id and alias no other
		/// key.
		/// </summary>
		public static readonly System.Windows.ResourceKey BarHorizontalLineSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "BarHorizontalLineSeparator");
		public static readonly System.Windows.ResourceKey BarHorizontalNotStretchedLineSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "BarHorizontalNotStretchedLineSeparator");
		public static readonly System.Windows.ResourceKey BarVerticalLineSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "BarVerticalLineSeparator");
		public static readonly System.Windows.ResourceKey GridVerticalLineSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "GridVerticalLineSeparator");
		public static readonly System.Windows.ResourceKey DoubleVerticalBottedLineSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "DoubleVerticalBottedLineSeparator");
		public static readonly System.Windows.ResourceKey InfoWindowHorisontalSeparatorKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "InfoWindowHorisontalSeparator");
		/// <summary>
		/// Although it names a panel, this key is scoped to CommonSeparators, so its resource must
		/// be defined with this type as the key's owner.
		/// </summary>
		public static readonly System.Windows.ResourceKey PopupWindowBottomPanelKey = new System.Windows.ComponentResourceKey(typeof (CommonSeparators), "PopupWindowBottomPanel");
	}
}
