using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrariVan.Controls.GridBox.Evaluators;
using static BrariVan.Controls.GridBox.GridBoxColumn;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// A data grid column that displays its content using a cell template.
    /// </summary>
    public class GridBoxTemplateColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// Identifies the <see cref="ColumnKey"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnKeyProperty = GridBoxColumn.ColumnKeyProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="SortingMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortingModeProperty = GridBoxColumn.SortingModeProperty.AddOwner(typeof(GridBoxTemplateColumn));
        
        /// <summary>
        /// Identifies the <see cref="IsTwoStateSortingMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTwoStateSortingModeProperty = GridBoxColumn.IsTwoStateSortingModeProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="Filter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = GridBoxColumn.FilterProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="FilterTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterTemplateProperty = GridBoxColumn.FilterTemplateProperty.AddOwner(typeof(GridBoxTemplateColumn));
        
        /// <summary>
        /// Identifies the <see cref="ValueEvaluator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueEvaluatorProperty = GridBoxColumn.ValueEvaluatorProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="DefaultSortDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultSortDirectionProperty = GridBoxColumn.DefaultSortDirectionProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="DefaultSortOrder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultSortOrderProperty = GridBoxColumn.DefaultSortOrderProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="FilteringMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilteringModeProperty = GridBoxColumn.FilteringModeProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="HorizontalCellContentAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalCellContentAlignmentProperty =
            GridBoxColumn.HorizontalCellContentAlignmentProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="VerticalCellContentAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalCellContentAlignmentProperty =
            GridBoxColumn.VerticalCellContentAlignmentProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// Identifies the <see cref="IsHiddenInColumnChooser"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHiddenInColumnChooserProperty =
            GridBoxColumn.IsHiddenInColumnChooserProperty.AddOwner(typeof(GridBoxTemplateColumn));

        /// <summary>
        /// This gives CanUserSort its own metadata entry for this type and every type derived from
        /// it. The entry adds no change callback, so WPF merges in the base metadata for everything
        /// the entry leaves unset.
        /// </summary>
        static GridBoxTemplateColumn()
        {
            CanUserSortProperty.OverrideMetadata(
                typeof(GridBoxTemplateColumn),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        }

        /// <summary>
        /// Gets or sets the ColumnKey value, which will be used as a unique identifier of the column 
        /// header on generating user interface.
        /// </summary>
        public string ColumnKey
        {
            // ColumnKeyProperty is GridBoxColumn's property added as owner, so it is the same
            // DependencyProperty. Code that reads GridBoxColumn.ColumnKeyProperty from this column
            // gets this key. Every shared property above follows the same rule.
            get => (string)GetValue(ColumnKeyProperty);
            set => SetValue(ColumnKeyProperty, value);
        }

        /// <summary>
        /// Gets or sets value binding for both, showing and editing a value in its cells.
        /// </summary>
        public BindingBase ValueBinding
        {
            // DataGridTemplateColumn has no Binding of its own. The value binding is kept in
            // GridBoxColumn's ValueBindingHolderProperty, which is the same holder the shape icon
            // column uses.
            get => (BindingBase)GetValue(ValueBindingHolderProperty);
            set => SetValue(ValueBindingHolderProperty, value);
        }

        /// <summary>
        /// Gets or sets a sort option for the column. 
        /// </summary>
        public SortingMode SortingMode
        {
            // The value is stored in GridBoxColumn's SortingModeProperty, so code that reads that
            // property sees this setting.
            get => (SortingMode)GetValue(SortingModeProperty);
            set => SetValue(SortingModeProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating that sorting is reversed after a first click on a column (i.e. ascending to descending)
        /// and column sorting is switched off after a second click.
        /// </summary>
        public bool IsTwoStateSortingMode
        {
            get => (bool)GetValue(IsTwoStateSortingModeProperty);
            set => SetValue(IsTwoStateSortingModeProperty, value);
        }

        /// <summary>
        /// Gets or sets filter, which is used by column for creating default filter template.
        /// </summary>
        public IFilter Filter
        {
            get => (IFilter)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        /// <summary>
        /// Gets or sets filter template which will be used for displaying filter in the column header.
        /// </summary>
        public DataTemplate FilterTemplate
        {
            get => (DataTemplate)GetValue(FilterTemplateProperty);
            set => SetValue(FilterTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets column filtering mode.
        /// </summary>
        public FilteringMode FilteringMode
        {
            get => (FilteringMode)GetValue(FilteringModeProperty);
            set => SetValue(FilteringModeProperty, value);
        }

        /// <summary>
        /// Gets or sets default sort direction which will be set to <see cref="GridBoxPagedDataSourceSettings"/> 
        /// if <see cref="SortingMode"/> is set to Manual, you did not set default sorting in <see cref="GridBoxPagedDataSourceSettings"/> 
        /// and the column was added to the <see cref="GridBoxPagedDataSourceSettings"/>.
        /// </summary>
        public System.ComponentModel.ListSortDirection? DefaultSortDirection
        {
            // Null means the column supplies no default direction.
            get => (System.ComponentModel.ListSortDirection?)GetValue(DefaultSortDirectionProperty);
            set => SetValue(DefaultSortDirectionProperty, value);
        }

        /// <summary>
        /// Gets the column default sort order.
        /// </summary>
        public int? DefaultSortOrder
        {
            // Null means no default order was given.
            get => (int?)GetValue(DefaultSortOrderProperty);
            set => SetValue(DefaultSortOrderProperty, value);
        }

        /// <summary>
        /// Gets or sets the column cell content horizontal alignment.
        /// </summary>
        public HorizontalAlignment HorizontalCellContentAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalCellContentAlignmentProperty);
            set => SetValue(HorizontalCellContentAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets the column cell content vertical alignment.
        /// </summary>
        public VerticalAlignment VerticalCellContentAlignment
        {
            get => (VerticalAlignment)GetValue(VerticalCellContentAlignmentProperty);
            set => SetValue(VerticalCellContentAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the column is hidden in the column chooser.
        /// </summary>
        public bool IsHiddenInColumnChooser
        {
            get => (bool)GetValue(IsHiddenInColumnChooserProperty);
            set => SetValue(IsHiddenInColumnChooserProperty, value);
        }

        /// <summary>
        /// Internal, so only this assembly can set it. A GridBoxSortDescription built with an
        /// evaluator compares rows by what the evaluator returns for each row.
        /// </summary>
        internal IValueEvaluator ValueEvaluator
        {
            get => (IValueEvaluator)GetValue(ValueEvaluatorProperty);
            set => SetValue(ValueEvaluatorProperty, value);
        }
    }
}
