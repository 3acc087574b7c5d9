/*
 * Publishes the resource keys used by the grid box control. They cover styles for headers, rows,
 * cells and the column chooser, and also non-style resources such as a converter, an items
 * provider, templates, a context menu and an animation. Every key pairs typeof(CommonGridBox) with
 * an id, so none equals a key in CommonDataGrid even where the id text is the same.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonGridBox
    {
        // STYLE KEYS
        public static readonly ResourceKey ColumnHeaderGripperStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnHeaderGripperStyle");        
        public static readonly ResourceKey ColumnHeaderStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnHeaderStyle");        
        public static readonly ResourceKey SlimColumnHeaderStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "SlimColumnHeaderStyle");                
        public static readonly ResourceKey RowStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "RowStyle");
        /// <summary>
        /// Each row style has its own id, so both can sit in one dictionary and a consumer chooses
        /// by key.
        /// </summary>
        public static readonly ResourceKey RowCompactStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "RowCompactStyle");        
        public static readonly ResourceKey CellStyleBaseKey = new ComponentResourceKey(typeof(CommonGridBox), "CellStyleBase");
        public static readonly ResourceKey CellStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "CellStyle");        
        public static readonly ResourceKey GridBoxColumnChooserItemStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "GridBoxColumnChooserItemStyle");        
        public static readonly ResourceKey DefaultGridBoxStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "DefaultGridBoxStyle");                
        public static readonly ResourceKey GridBoxSimpleStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "GridBoxSimpleStyle");


        // OTHER STYLE RESOURCE KEYS
        public static readonly ResourceKey ColumnChooserItemsProviderKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnChooserItemsProvider");
        /// <summary>
        /// A resource lookup returns whatever object is stored under this id. The caller must cast
        /// the result to the type it expects.
        /// </summary>
        public static readonly ResourceKey VisbilityToBooleanConverterKey = new ComponentResourceKey(typeof(CommonGridBox), "VisbilityToBooleanConverter");
        public static readonly ResourceKey ArrowStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ArrowStyle");
        public static readonly ResourceKey CellTextBlockKey = new ComponentResourceKey(typeof(CommonGridBox), "CellTextBlock");
        public static readonly ResourceKey HideColumnsContextMenuKey = new ComponentResourceKey(typeof(CommonGridBox), "HideColumnsContextMenu");
        /// <summary>
        /// The id differs from CommonDataGrid's DatagridScrollViewerTemplate, and the key's type
        /// differs as well.
        /// </summary>
        public static readonly ResourceKey GridViewScrollViewerTemplateKey = new ComponentResourceKey(typeof(CommonGridBox), "GridViewScrollViewerTemplate");
        public static readonly ResourceKey GridTemplateKey = new ComponentResourceKey(typeof(CommonGridBox), "GridTemplate");
        public static readonly ResourceKey DropLocationIndicatorStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "DropLocationIndicatorStyle");
        public static readonly ResourceKey ColumnNavigatorButtonStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnNavigatorButtonStyle");
        /// <summary>
        /// Unlike its neighbours, this id keeps the Key suffix, so the XAML entry must be keyed
        /// with the full string.
        /// </summary>
        public static readonly ResourceKey ColumnHighlightAnimationKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnHighlightAnimationKey");
        public static readonly ResourceKey ColumnHeadersPresenterStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ColumnHeadersPresenterStyle");
        public static readonly ResourceKey ScrollBarStyleKey = new ComponentResourceKey(typeof(CommonGridBox), "ScrollBarStyle");
    }
}
