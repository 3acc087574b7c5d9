/*
 * Publishes the WPF resource keys under which the data grid's styles, templates and context menu
 * are stored, so XAML and code find them through the same key object. Each key pairs
 * typeof(CommonDataGrid) with a string id. WPF treats two ComponentResourceKeys as equal only when
 * both the type and the id match. The type's assembly also decides which theme dictionary is
 * searched.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonDataGrid
    {
        /// <summary>
        /// The static readonly fields are created once, when the class is first used, and every
        /// reference shares that one key. The id string must match the ResourceId used in the XAML
        /// dictionary character for character, or the lookup finds nothing.
        /// </summary>
        public static readonly ResourceKey HideColumnsContextMenuKey = new ComponentResourceKey(typeof(CommonDataGrid), "HideColumnsContextMenu");
        public static readonly ResourceKey DropLocationIndicatorStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "DropLocationIndicatorStyle");
        public static readonly ResourceKey DatagridScrollViewerTemplateKey = new ComponentResourceKey(typeof(CommonDataGrid), "DatagridScrollViewerTemplate");
        /// <summary>
        /// The id differs from DatagridScrollViewerTemplate, so this template is stored and found
        /// as a separate entry.
        /// </summary>
        public static readonly ResourceKey EmptyDatagridScrollViewerTemplateKey = new ComponentResourceKey(typeof(CommonDataGrid), "EmptyDatagridScrollViewerTemplate");
        public static readonly ResourceKey ItemsPanelTemplateKey = new ComponentResourceKey(typeof(CommonDataGrid), "ItemsPanelTemplate");
        public static readonly ResourceKey GridTemplateKey = new ComponentResourceKey(typeof(CommonDataGrid), "GridTemplate");
        /// <summary>
        /// CommonGridBox reuses ids such as ColumnHeaderGripperStyle, RowStyle and CellStyle.
        /// Because the type part of the key differs, those keys are not equal to these, and each
        /// class's entries stay separate.
        /// </summary>
        public static readonly ResourceKey ColumnHeaderGripperStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "ColumnHeaderGripperStyle");
        public static readonly ResourceKey ArrowStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "ArrowStyle");
        public static readonly ResourceKey ColumnHeaderStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "ColumnHeaderStyle");
        public static readonly ResourceKey RowStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "RowStyle");
        public static readonly ResourceKey CellTextBlockKey = new ComponentResourceKey(typeof(CommonDataGrid), "CellTextBlock");
        public static readonly ResourceKey CellRunStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "CellRunStyle");
        public static readonly ResourceKey CellStyleBaseKey = new ComponentResourceKey(typeof(CommonDataGrid), "CellStyleBase");
        public static readonly ResourceKey CellStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "CellStyle");
        public static readonly ResourceKey DefaultGridStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "DefaultGridStyle");
        public static readonly ResourceKey DataGridColumnHeaderStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "DataGridColumnHeaderStyle");
        public static readonly ResourceKey SimpleDataGridStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "SimpleDataGridStyle");
        public static readonly ResourceKey CenterTextDataGridCellStyleKey = new ComponentResourceKey(typeof(CommonDataGrid), "CenterTextDataGridCellStyle");    }
}
