/*
 * Attached dependency properties that store per-column settings (key, value binding, sorting,
 * filtering, cell alignment, mouse-over state and owner links) on WPF DataGridColumn instances and
 * a few other dependency objects. Most are plain storage read and written through static Get/Set
 * pairs, with defaults given in their metadata. Three have change callbacks that derive more
 * state. Setting ValueBinding builds an IValueEvaluator and stores it in the internal
 * ValueEvaluator property. Setting Filter moves the OwnerColumn back-link from the old filter
 * object to the new one. IsMouseOver set on a DataGridCell is copied to that cell's column.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using BrariVan.Controls.GridBox.Evaluators;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// = Attached properties for the <see cref="DataGridColumn"/> class
    /// </summary>
    public class GridBoxColumn : DependencyObject
    {
        #region { ColumnKey }
        /// <summary>
        /// The default is null and there is no callback, so readers must handle a column whose key
        /// was never set.
        /// </summary>
        public static readonly DependencyProperty ColumnKeyProperty = DependencyProperty.RegisterAttached(
            "ColumnKey",
            typeof(string),
            typeof(GridBoxColumn),
            new PropertyMetadata(null));

        /// <summary>
        /// Reads true unless explicitly set to false. Unlike most accessors here, its Get/Set
        /// accept any DependencyObject, not only a DataGridColumn.
        /// </summary>
        public static readonly DependencyProperty IsVisibleInColumnNavigatorProperty =
            DependencyProperty.RegisterAttached("IsVisibleInColumnNavigator", typeof(bool), typeof(GridBoxColumn), new PropertyMetadata(true));

        public static void SetIsVisibleInColumnNavigator(DependencyObject element, bool value)
        {
            element.SetValue(IsVisibleInColumnNavigatorProperty, value);
        }

        public static bool GetIsVisibleInColumnNavigator(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleInColumnNavigatorProperty);
        }


        /// <summary>
        /// The accessor's parameter type limits XAML to setting this attached property on columns,
        /// although the registration itself does not restrict the owner type.
        /// </summary>
        public static void SetColumnKey(DataGridColumn element, string value)
        {
            element.SetValue(ColumnKeyProperty, value);
        }

        public static string GetColumnKey(DataGridColumn element)
        {
            return (string)element.GetValue(ColumnKeyProperty);
        }
        #endregion

        #region { ValueBinding }
        // Using a DependencyProperty as the backing store for ValueBinding.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueBindingHolderProperty =
            DependencyProperty.RegisterAttached("ValueBindingHolder", typeof(System.Windows.Data.BindingBase), typeof(GridBoxColumn), new PropertyMetadata(null, BindingChanged));

        /// <summary>
        /// Storing a value here runs BindingChanged, which replaces the element's ValueEvaluator.
        /// Passing null clears the evaluator as well.
        /// </summary>
        public static void SetValueBinding(DataGridColumn element, BindingBase value)
        {
            element.SetValue(ValueBindingHolderProperty, value);
        }

        /// <summary>
        /// Returns the stored binding object itself, not a value produced by evaluating it.
        /// </summary>
        public static BindingBase GetValueBinding(DataGridColumn element)
        {
            return (BindingBase)element.GetValue(ValueBindingHolderProperty);
        }

        #endregion

        #region { SortingMode }
        // Using a DependencyProperty as the backing store for SortMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SortingModeProperty =
            DependencyProperty.RegisterAttached("SortingMode", typeof(SortingMode), typeof(GridBoxColumn), new PropertyMetadata(SortingMode.Auto));

        /// <summary>
        /// Defaults to false. No callback is attached, so changing it has no effect until some
        /// reader queries it.
        /// </summary>
        public static readonly DependencyProperty IsTwoStateSortingModeProperty =
            DependencyProperty.RegisterAttached("IsTwoStateSortingMode", typeof(bool), typeof(GridBoxColumn), new PropertyMetadata(false));


        public static void SetIsTwoStateSortingMode(DataGridColumn element, bool value)
        {
            element.SetValue(IsTwoStateSortingModeProperty, value);
        }

        public static bool GetIsTwoStateSortingMode(DataGridColumn element)
        {
            return (bool)element.GetValue(IsTwoStateSortingModeProperty);
        }

        /// <summary>
        /// Defaults to SortingMode.Auto when never set.
        /// </summary>
        public static void SetSortingMode(DataGridColumn element, SortingMode value)
        {
            element.SetValue(SortingModeProperty, value);
        }

        public static SortingMode GetSortingMode(DataGridColumn element)
        {
            return (SortingMode)element.GetValue(SortingModeProperty);
        }

        /// <summary>
        /// Nullable so that a column with no stored default direction reads back null rather than a
        /// real direction.
        /// </summary>
        public static readonly DependencyProperty DefaultSortDirectionProperty =
            DependencyProperty.RegisterAttached("DefaultSortDirection", typeof(ListSortDirection?), typeof(GridBoxColumn), new PropertyMetadata(null));

        /// <summary>
        /// Nullable int with a null default, so an unset column reads back null rather than
        /// position 0.
        /// </summary>
        public static readonly DependencyProperty DefaultSortOrderProperty =
            DependencyProperty.RegisterAttached("DefaultSortOrder", typeof(int?), typeof(GridBoxColumn), new PropertyMetadata(null));
         

        public static void SetDefaultSortDirection(DataGridColumn element, ListSortDirection? value)
        {
            element.SetValue(DefaultSortDirectionProperty, value);
        }

        public static ListSortDirection? GetDefaultSortDirection(DataGridColumn element)
        {
            // A non-null ListSortDirection? is boxed as the plain enum and null is boxed as null,
            // so this cast returns either the stored value or null.
            return (ListSortDirection?)element.GetValue(DefaultSortDirectionProperty);
        }

        public static void SetDefaultSortOrder(DataGridColumn element, int? value)
        {
            element.SetValue(DefaultSortOrderProperty, value);
        }

        public static int? GetDefaultSortOrder(DataGridColumn element)
        {
            return (int?)element.GetValue(DefaultSortOrderProperty);
        }
        #endregion

        #region { FilterTemplate }
        
    
        // Using a DependencyProperty as the backing store for FilterTemplate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FilterTemplateProperty =
            DependencyProperty.RegisterAttached("FilterTemplate", typeof(DataTemplate), typeof(GridBoxColumn), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null. Callers that want a template must fall back to the selector below when
        /// nothing is set.
        /// </summary>
        public static void SetFilterTemplate(DataGridColumn element, DataTemplate value)
        {
            element.SetValue(FilterTemplateProperty, value);
        }

        public static DataTemplate GetFilterTemplate(DataGridColumn element)
        {
            return (DataTemplate)element.GetValue(FilterTemplateProperty);
        }



        // Using a DependencyProperty as the backing store for FilterTemplateSelector.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FilterTemplateSelectorProperty =
            DependencyProperty.RegisterAttached("FilterTemplateSelector", typeof(DataTemplateSelector), typeof(GridBoxColumn), new PropertyMetadata(DefaultFilterTemplateSelector.Shared));

        /// <summary>
        /// The metadata default is the single DefaultFilterTemplateSelector.Shared instance, used
        /// by every column that has no local value. Setting null stores null, while ClearValue
        /// brings back the shared default.
        /// </summary>
        public static void SetFilterTemplateSelector(DataGridColumn element, DataTemplateSelector value)
        {
            element.SetValue(FilterTemplateSelectorProperty, value);
        }

        public static DataTemplateSelector GetFilterTemplateSelector(DataGridColumn element)
        {
            return (DataTemplateSelector)element.GetValue(FilterTemplateSelectorProperty);
        }



        #region " » Filter "

        /// <summary>
        /// FilterChanged runs on every change and keeps the filter's OwnerColumn link in step with
        /// the column that holds it.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached("Filter", typeof(IFilter), typeof(GridBoxColumn), new PropertyMetadata(null, FilterChanged));

        /// <summary>
        /// If the filter is itself a DependencyObject, setting it here also makes that filter point
        /// back at this column through OwnerColumn.
        /// </summary>
        public static void SetFilter(DataGridColumn element, IFilter value)
        {
            element.SetValue(FilterProperty, value);
        }

        public static IFilter GetFilter(DataGridColumn element)
        {
            return (IFilter)element.GetValue(FilterProperty);
        }

        #endregion



        /// <summary>
        /// Defaults to FilteringMode.Auto when never set.
        /// </summary>
        public static readonly DependencyProperty FilteringModeProperty =
            DependencyProperty.RegisterAttached("FilteringMode", typeof(FilteringMode), typeof(GridBoxColumn), new PropertyMetadata(FilteringMode.Auto));

        public static void SetFilteringMode(DataGridColumn column, FilteringMode value)
        {
            column.SetValue(FilteringModeProperty, value);
        }

        public static FilteringMode GetFilteringMode(DataGridColumn column)
        {
            return (FilteringMode)column.GetValue(FilteringModeProperty);
        }


        #endregion

        #region { IsMouseOver }

        /// <summary>
        /// The same property is set on cells and on columns. The callback copies a cell's value to
        /// that cell's column.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.RegisterAttached("IsMouseOver", typeof(bool), typeof(GridBoxColumn),
            new PropertyMetadata(false, OnIsMouseOverChanged));

        // Helper for setting IsMouseOver property.
        public static void SetIsMouseOver(DataGridColumn element, bool value)
        {
            element.SetValue(IsMouseOverProperty, value);
        }

        // Helper for reading IsMouseOver property.
        public static bool GetIsMouseOver(DataGridColumn element)
        {
            return (bool)element.GetValue(IsMouseOverProperty);
        }
        #endregion


        #region " > Cell rendering "

        #region " » Horizontal Cell Content Alignment "

        /// <summary>
        /// Defaults to Left when never set on the column.
        /// </summary>
        public static readonly DependencyProperty HorizontalCellContentAlignmentProperty =
            DependencyProperty.RegisterAttached("HorizontalCellContentAlignment", typeof(HorizontalAlignment), typeof(GridBoxColumn),
              new PropertyMetadata(HorizontalAlignment.Left));

        public static void SetHorizontalCellContentAlignment(DataGridColumn element, HorizontalAlignment value)
        {
            element.SetValue(HorizontalCellContentAlignmentProperty, value);
        }

        public static HorizontalAlignment GetHorizontalCellContentAlignment(DataGridColumn element)
        {
            return (HorizontalAlignment)element.GetValue(HorizontalCellContentAlignmentProperty);
        }

        #endregion

        #region " » Vertical Cell Content Alignment "

        /// <summary>
        /// Defaults to Center when never set on the column.
        /// </summary>
        public static readonly DependencyProperty VerticalCellContentAlignmentProperty =
            DependencyProperty.RegisterAttached("VerticalCellContentAlignment", typeof(VerticalAlignment), typeof(GridBoxColumn),
              new PropertyMetadata(VerticalAlignment.Center));

        public static void SetVerticalCellContentAlignment(DataGridColumn element, VerticalAlignment value)
        {
            element.SetValue(VerticalCellContentAlignmentProperty, value);
        }

        public static VerticalAlignment GetVerticalCellContentAlignment(DataGridColumn element)
        {
            return (VerticalAlignment)element.GetValue(VerticalCellContentAlignmentProperty);
        }

        #endregion

        #endregion

        #region " Others "

        /// <summary>
        /// Takes any DependencyObject and defaults to null. No callback keeps it in step with the
        /// grid that actually contains the element.
        /// </summary>
        public static readonly DependencyProperty GridOwnerProperty =
            DependencyProperty.RegisterAttached("GridOwner", typeof(GridBox), typeof(GridBoxColumn),
              new PropertyMetadata(null));

        /// <summary>
        /// For filters this is written and cleared only by AssignColumn. SetOwnerColumn can also
        /// set it directly on any element.
        /// </summary>
        public static readonly DependencyProperty OwnerColumnProperty = DependencyProperty.RegisterAttached("OwnerColumn",
            typeof(DataGridColumn), typeof(GridBoxColumn), new PropertyMetadata(null));


        public static void SetGridOwner(DependencyObject element, GridBox value)
        {
            element.SetValue(GridOwnerProperty, value);
        }

        public static GridBox GetGridOwner(DependencyObject element)
        {
            return (GridBox)element.GetValue(GridOwnerProperty);
        }

        public static void SetOwnerColumn(DependencyObject element, DataGridColumn value)
        {
            element.SetValue(OwnerColumnProperty, value);
        }

        public static DataGridColumn GetOwnerColumn(DependencyObject element)
        {
            return (DataGridColumn)element.GetValue(OwnerColumnProperty);
        }



        /// <summary>
        /// Defaults to false, so columns are listed unless hidden. Its sense is the opposite of
        /// IsVisibleInColumnNavigator, which defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsHiddenInColumnChooserProperty =
            DependencyProperty.RegisterAttached("IsHiddenInColumnChooser", typeof(bool), typeof(GridBoxColumn), new PropertyMetadata(false));

        public static void SetIsHiddenInColumnChooser(DataGridColumn element, bool value)
        {
            element.SetValue(IsHiddenInColumnChooserProperty, value);
        }

        public static bool GetIsHiddenInColumnChooser(DataGridColumn element)
        {
            return (bool)element.GetValue(IsHiddenInColumnChooserProperty);
        }




        /// <summary>
        /// Written by BindingChanged. Setting it directly does not change the stored ValueBinding,
        /// so the two can then disagree.
        /// </summary>
        internal static readonly DependencyProperty ValueEvaluatorProperty =
            DependencyProperty.RegisterAttached("ValueEvaluator", typeof(IValueEvaluator), typeof(GridBoxColumn), new PropertyMetadata(null));

        internal static void SetValueEvaluator(DependencyObject element, IValueEvaluator value)
        {
            element.SetValue(ValueEvaluatorProperty, value);
        }

        internal static IValueEvaluator GetValueEvaluator(DependencyObject element)
        {
            return (IValueEvaluator)element.GetValue(ValueEvaluatorProperty);
        }



        /// <summary>
        /// Internal flag with a false default and no callback. Nothing in this class reads or sets
        /// it apart from its accessors.
        /// </summary>
        internal static readonly DependencyProperty IsSyncedWithOwnerGridProperty =
            DependencyProperty.RegisterAttached("IsSyncedWithOwnerGrid", typeof(bool), typeof(GridBoxColumn), new PropertyMetadata(false));

        internal static void SetIsSyncedWithOwnerGrid(DependencyObject element, bool value)
        {
            element.SetValue(IsSyncedWithOwnerGridProperty, value);
        }

        internal static bool GetIsSyncedWithOwnerGrid(DependencyObject element)
        {
            return (bool)element.GetValue(IsSyncedWithOwnerGridProperty);
        }



        #endregion


        #region " Events "

        /// <summary>
        /// Runs for any element that changes IsMouseOver. Only a DataGridCell that has a Column
        /// forwards the value. When SetIsMouseOver then fires this callback again for the column,
        /// the cast yields null and the chain stops after one step. All cells of a column write the
        /// same flag, so whichever cell changed last decides the column's value.
        /// </summary>
        private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var col = d as DataGridCell;
            if (col != null && col.Column != null)
            {
                SetIsMouseOver(col.Column, (bool)e.NewValue);
            }
        }


        /// <summary>
        /// Each new binding gets its own GridBoxAdvancedValueEvaluator. A null value, or any value
        /// that is not a BindingBase, leaves eval null, so the evaluator is cleared rather than
        /// left pointing at the old binding.
        /// </summary>
        private static void BindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var b = e.NewValue as BindingBase;
            IValueEvaluator eval = null;
            if(b != null)
            {
                eval = new GridBoxAdvancedValueEvaluator(b);
            }

            // The evaluator is stored on the same object that received the binding, which need not
            // be a column.
            d.SetValue(ValueEvaluatorProperty, eval);
        }
        /// <summary>
        /// Both the old and new filter are passed on so that AssignColumn can move the back-link
        /// from one to the other.
        /// </summary>
        private static void FilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AssignColumn(e.OldValue, e.NewValue, d);
        }

        /// <summary>
        /// Works only when the owner is a DataGridColumn and the filter reference actually changed;
        /// comparing object with == is a reference check. The old filter is unlinked before the new
        /// one is linked. Example: for column C going from filter F1 to F2, F1's OwnerColumn is
        /// cleared and F2's is set to C. Filters that are not DependencyObjects get no link, and a
        /// shared filter records only one column at a time.
        /// </summary>
        private static void AssignColumn(object oldFilter, object newFilter, DependencyObject owner)
        {
            var column = owner as DataGridColumn;
            if (column == null || oldFilter == newFilter)
            {
                return;
            }

            var doFilter = oldFilter as DependencyObject;
            if (doFilter != null)
            {
                // ClearValue removes the local value, so the old filter reads OwnerColumn as its
                // null default again.
                doFilter.ClearValue(OwnerColumnProperty);
            }

            doFilter = newFilter as DependencyObject;
            if (doFilter != null)
            {
                SetOwnerColumn(doFilter, column);
            }
        }
        #endregion



    }


}
