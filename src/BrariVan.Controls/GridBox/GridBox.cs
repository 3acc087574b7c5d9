/*
 * Extends the WPF DataGrid with its own sorting and filtering pipeline, selection mirroring,
 * column navigation and layout storage hookup. A header click goes to OnSorting, which updates the
 * per-column state in _gridSort. ApplySorting then writes directions back to the columns, puts
 * manual sort descriptions in SortDescriptions and pushes automatic ones into _sortingSubject. It
 * also mirrors user sorts into VisualSortings under a latch, so its own write is not replayed.
 * Filters take a similar path: RefreshFilterList splits column filters into the Filters property
 * and _filtersSubject. When IsManualFilterAndSort is false, ItemsSource coercion wraps the source
 * in a filtered, sorted view fed by both subjects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Controls.Behaviors;
using BrariVan.Controls.Commands;
using BrariVan.Controls.GridBox.Evaluators;
using BrariVan.Controls.GridBox.LayoutPanel;

using Microsoft.Xaml.Behaviors;
using DataGridColumn = System.Windows.Controls.DataGridColumn;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// OnApplyTemplate looks up the scroll viewer by this name inside the template's root element,
    /// and it takes the storyboard from the template's resources.
    /// </summary>
    [TemplatePart(Name = DgScrollViewer, Type = typeof(System.Windows.Controls.ScrollViewer))]
    [TemplatePart(Name = HighlightColumnStoryboardName, Type = typeof(Storyboard))]
    public class GridBox : DataGrid
    {
        /// <summary>
        /// Assigned in the static constructor rather than inline. Static initializers run in
        /// textual order, so FiltersPropertyKey, which is declared further down, would still be
        /// null at this point.
        /// </summary>
        public static readonly DependencyProperty FiltersProperty;

        /// <summary>
        /// When true, a header click made while MultipleSortKeyboardModifiers are held adds a
        /// column to the existing sort instead of replacing it.
        /// </summary>
        public static readonly DependencyProperty MultipleColumnSortingProperty = DependencyProperty.Register(nameof(MultipleColumnSorting), typeof(Boolean), typeof(GridBox), new PropertyMetadata(true));
        /// <summary>
        /// Holds only the sort descriptions whose mode is manual (see ApplySorting). Automatic ones
        /// go to _sortingSubject instead.
        /// </summary>
        public static readonly DependencyProperty SortDescriptionsProperty = DependencyProperty.Register(nameof(SortDescriptions), typeof(SortDescriptions), typeof(GridBox), new FrameworkPropertyMetadata(SortDescriptions.Empty) { BindsTwoWayByDefault = true });
        /// <summary>
        /// This is a separate copy of the base selection that supports two-way binding.
        /// OnSelectionChanged refreshes it with a new list, and a bound value written here is
        /// pushed back into the base selection by SelectedItemsChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(GridBox), new FrameworkPropertyMetadata(new object[0], SelectedItemsChanged) { BindsTwoWayByDefault = true });
        /// <summary>
        /// Every flag in this value must be held for multi-column sorting; pressing extra modifiers
        /// does not prevent it.
        /// </summary>
        public static readonly DependencyProperty MultipleSortKeyboardModifiersProperty = DependencyProperty.Register(nameof(MultipleSortKeyboardModifiers), typeof(ModifierKeys), typeof(GridBox), new FrameworkPropertyMetadata(ModifierKeys.Control) { BindsTwoWayByDefault = true });
        /// <summary>
        /// The change handler hands the grid to the storage only after the template has been
        /// applied. Before that, OnApplyTemplate does it.
        /// </summary>
        public static readonly DependencyProperty LayoutStorageProperty = DependencyProperty.Register(nameof(LayoutStorage), typeof(IGridBoxLayoutStorage), typeof(GridBox), new PropertyMetadata(null, OnLayoutStoragePropertyChanged));
        public static readonly DependencyProperty RowContextMenuProperty = DependencyProperty.Register(nameof(RowContextMenu), typeof(ContextMenu), typeof(GridBox), new PropertyMetadata(null, OnRowContextMenuChanged));
        /// <summary>
        /// Read only when RowContextMenu changes. Toggling this afterwards does not add or remove
        /// the binding on a menu that is already assigned.
        /// </summary>
        public static readonly DependencyProperty BindRowMenuDataContextToGridDataContextProperty = DependencyProperty.Register(nameof(BindRowMenuDataContextToGridDataContext), typeof(Boolean), typeof(GridBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowColumnNavigatorProperty = DependencyProperty.Register(nameof(ShowColumnNavigator), typeof(Boolean), typeof(GridBox), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowColumnFiltersProperty = DependencyProperty.Register(nameof(ShowColumnFilters), typeof(Boolean), typeof(GridBox), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowColumnChooserProperty = DependencyProperty.Register(nameof(ShowColumnChooser), typeof(Boolean), typeof(GridBox), new PropertyMetadata(true));
        public static readonly DependencyProperty ScrollBarStyleProperty = DependencyProperty.Register(nameof(ScrollBarStyle), typeof(Style), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(nameof(SelectionBackground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionBorderBrushProperty = DependencyProperty.Register(nameof(SelectionBorderBrush), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register(nameof(SelectionForeground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnHeaderBackgroundProperty = DependencyProperty.Register(nameof(ColumnHeaderBackground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnHeaderHoverBackgroundProperty = DependencyProperty.Register(nameof(ColumnHeaderHoverBackground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnHeaderBorderBrushProperty = DependencyProperty.Register(nameof(ColumnHeaderBorderBrush), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ColumnHeaderForegroundProperty = DependencyProperty.Register(nameof(ColumnHeaderForeground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty RowStrikeLineBrushProperty = DependencyProperty.Register(nameof(RowStrikeLineBrush), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SortArrowBackgroundProperty = DependencyProperty.Register(nameof(SortArrowBackground), typeof(Brush), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty FilterControlStyleProperty = DependencyProperty.Register(nameof(FilterControlStyle), typeof(Style), typeof(GridBox), new PropertyMetadata(null));
        public static readonly DependencyProperty RowCursorProperty = DependencyProperty.Register(nameof(RowCursor), typeof(Cursor), typeof(GridBox), new PropertyMetadata(null));
        /// <summary>
        /// Inherited down the element tree, so elements inside the grid can reach it through
        /// GetOwningGridBox.
        /// </summary>
        public static readonly DependencyProperty OwningGridBoxProperty = DependencyProperty.RegisterAttached("OwningGridBox", typeof(GridBox), typeof(GridBox), new FrameworkPropertyMetadata { Inherits = true });
        /// <summary>
        /// Each entry is a column key with a direction. An external write re-sorts the grid, and
        /// ApplySorting writes the current user sorts back here.
        /// </summary>
        public static readonly DependencyProperty VisualSortingsProperty = DependencyProperty.Register("VisualSortings", typeof(GridBoxSortIdentifier[]), typeof(GridBox), new PropertyMetadata(new GridBoxSortIdentifier[0], OnVisualSortingsChanged));
        /// <summary>
        /// The change handler binds this command to the Return key through a KeyBinding on the
        /// grid.
        /// </summary>
        public static readonly DependencyProperty RowDoubleClickCommandProperty = DependencyProperty.Register("RowDoubleClickCommand", typeof(ICommand), typeof(GridBox), new PropertyMetadata(OnRowDoubleClickCommandChanged));

        public static readonly DependencyProperty IsTwoStateSortingModeProperty = GridBoxColumn.IsTwoStateSortingModeProperty.AddOwner(typeof(GridBox));
        /// <summary>
        /// When true (the default), ItemsSource is used as given. When false, coercion replaces it
        /// with a filtered, sorted wrapper.
        /// </summary>
        public static readonly DependencyProperty IsManualFilterAndSortProperty = DependencyProperty.Register("IsManualFilterAndSort", typeof(bool), typeof(GridBox), new PropertyMetadata(true, IsManualFilterAndSortChanged));

        /// <summary>
        /// Holds only the filters whose FilteringMode is Manual. Automatic filters are published on
        /// _filtersSubject.
        /// </summary>
        private static readonly DependencyPropertyKey FiltersPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Filters), typeof(GridBoxFilters), typeof(GridBox), new PropertyMetadata(GridBoxFilters.Empty));

        private const string DgScrollViewer = "DG_ScrollViewer";
        private const string HighlightColumnStoryboardName = "HighlightColumnStoryboard";

        /// <summary>
        /// BehaviorSubject keeps the latest value and hands it to any new subscriber, so a wrapper
        /// created by a later coercion still sees the current automatic sort and filters.
        /// </summary>
        private readonly BehaviorSubject<SortDescriptions> _sortingSubject = new BehaviorSubject<SortDescriptions>(SortDescriptions.Empty);
        private readonly BehaviorSubject<GridBoxFilters> _filtersSubject = new BehaviorSubject<GridBoxFilters>(GridBoxFilters.Empty);

        /// <summary>
        /// Tracks, per column, the current sort direction, the sort order and the default
        /// direction. Every sorting path reads and writes through this object.
        /// </summary>
        private readonly GridSort _gridSort = new GridSort();
        /// <summary>
        /// ApplySorting enters this latch while it writes VisualSortings, and
        /// OnVisualSortingsChanged returns early while IsClosed is set. This keeps the grid's own
        /// update from being applied a second time.
        /// </summary>
        private readonly CountDownLatch _visualSortingCountDownLatch = new CountDownLatch();

        /// <summary>
        /// Stays null until the template is applied. ScrollToColumn and IsChildInView use it
        /// without a null check.
        /// </summary>
        private System.Windows.Controls.ScrollViewer _scrollViewer;
        private Storyboard _highlightColumnStoryboard;
        private string _highlightColumnTargetName;
        /// <summary>
        /// Set while OnSelectionChanged republishes SelectedItems, so that SelectedItemsChanged
        /// does not push the same list back into the base selection.
        /// </summary>
        private bool _selectedItemsChanging;
        /// <summary>
        /// An offset requested before the scroll viewer exists; OnApplyTemplate replays it.
        /// </summary>
        private double? _initialHorizontalOffset;
        private bool _isTemplateApplied;
        /// <summary>
        /// Pens are built lazily from the grid-line brushes and set back to null when a brush
        /// changes (see the constructor).
        /// </summary>
        private Pen _horizontalGridLinePen;
        private Pen _verticalGridLinePen;

        /// <summary>
        /// The disposable wrapper from the last coercion. It is disposed before a new one replaces
        /// it, so only one wrapper is kept at a time.
        /// </summary>
        private IDisposable _currentFilteredSortedItemsSource;

	    static GridBox()
		{
            // Routes every ItemsSource value through OnCoerceItemsSourceProperty. The coercion
            // runs again when IsManualFilterAndSort changes.
            ItemsSourceProperty.OverrideMetadata(typeof(GridBox), new FrameworkPropertyMetadata(null, OnCoerceItemsSourceProperty));
            FiltersProperty = FiltersPropertyKey.DependencyProperty;
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GridBox), new FrameworkPropertyMetadata(typeof(GridBox)));
        }

        public GridBox()
        {
            // Filter controls raise ColumnFilterChangedCommand to rebuild the filter lists. The
            // column navigator raises NavigateToColumnCommand to highlight a column header.
            CommandBindings.Add(new CommandBinding(GridBoxFilterControl.ColumnFilterChangedCommand, OnFilterChangedCommand));
            CommandBindings.Add(new CommandBinding(GridColumnNavigator.NavigateToColumnCommand, OnNavigateToColumn));

            Interaction.GetBehaviors(this).Add(new DataGridHeaderDragIndicatorBehavior());

            // Covers any columns already present. Columns added or removed later are handled by
            // the two subscriptions below.
            foreach(var column in Columns)
            {
                AssignGrid(column, this);
            }

            // Only Add and Remove actions are observed. Each added column gets this grid as its
            // owner, and each removed column has the owner cleared.
            Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(ev => Columns.CollectionChanged += ev, ev => Columns.CollectionChanged -= ev)
                .Where(p => p.EventArgs.Action == NotifyCollectionChangedAction.Add)
                .SelectMany(p => p.EventArgs.NewItems.Cast<DataGridColumn>())
                .Subscribe(p => AssignGrid(p, this));

            Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(ev => Columns.CollectionChanged += ev, ev => Columns.CollectionChanged -= ev)
                .Where(p => p.EventArgs.Action == NotifyCollectionChangedAction.Remove)
                .SelectMany(p => p.EventArgs.OldItems.Cast<DataGridColumn>())
                .Subscribe(p => AssignGrid(p, null));

            ContextMenuOpening += OnContextMenuOpening;

            // Dropping the cached pen makes the next access to HorizontalGridLinePen or
            // VerticalGridLinePen rebuild it with the new brush.
            this.AddPropertyChangedHandler(HorizontalGridLinesBrushProperty, (s, e) => _horizontalGridLinePen = null);
            this.AddPropertyChangedHandler(VerticalGridLinesBrushProperty, (s, e) => _verticalGridLinePen = null);
        }

        public GridBoxFilters Filters
        {
            get { return (GridBoxFilters)GetValue(FiltersProperty); }
            private set { SetValue(FiltersPropertyKey, value); }
        }

        public ModifierKeys MultipleSortKeyboardModifiers
		{
            get => (ModifierKeys)GetValue(MultipleSortKeyboardModifiersProperty);
            private set => SetValue(MultipleSortKeyboardModifiersProperty, value);
		}

        public SortDescriptions SortDescriptions 
        { 
            get => (SortDescriptions)GetValue(SortDescriptionsProperty); 
            set => SetValue(SortDescriptionsProperty, value);
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public Boolean MultipleColumnSorting 
        { 
            get => (Boolean)GetValue(MultipleColumnSortingProperty); 
            private set => SetValue(MultipleColumnSortingProperty, value);
        }

        public ContextMenu RowContextMenu
        {
            get { return (ContextMenu)GetValue(RowContextMenuProperty); }
            set { SetValue(RowContextMenuProperty, value); }
        }

        public Boolean BindRowMenuDataContextToGridDataContext
        {
            get { return (Boolean)GetValue(BindRowMenuDataContextToGridDataContextProperty); }
            set { SetValue(BindRowMenuDataContextToGridDataContextProperty, value); }
        }

        public IGridBoxLayoutStorage LayoutStorage
        {
            get { return (IGridBoxLayoutStorage)GetValue(LayoutStorageProperty); }
            set { SetValue(LayoutStorageProperty, value); }
        }

        public Boolean ShowColumnNavigator
        {
            get { return (Boolean)GetValue(ShowColumnNavigatorProperty); }
            set { SetValue(ShowColumnNavigatorProperty, value); }
        }

        public Boolean ShowColumnFilters
        {
            get { return (Boolean)GetValue(ShowColumnFiltersProperty); }
            set { SetValue(ShowColumnFiltersProperty, value); }
        }

        public Boolean ShowColumnChooser
        {
            get { return (Boolean)GetValue(ShowColumnChooserProperty); }
            set { SetValue(ShowColumnChooserProperty, value); }
        }

        public Style ScrollBarStyle
        {
            get => (Style)GetValue(ScrollBarStyleProperty);
            set => SetValue(ScrollBarStyleProperty, value);
        }

        public Brush SelectionBackground
        {
            get => (Brush)GetValue(SelectionBackgroundProperty);
            set => SetValue(SelectionBackgroundProperty, value);
        }

        public Brush SelectionBorderBrush
        {
            get => (Brush)GetValue(SelectionBorderBrushProperty);
            set => SetValue(SelectionBorderBrushProperty, value);
        }

        public Brush SelectionForeground
        {
            get => (Brush)GetValue(SelectionForegroundProperty);
            set => SetValue(SelectionForegroundProperty, value);
		}

        public Brush ColumnHeaderBackground
        {
            get => (Brush)GetValue(ColumnHeaderBackgroundProperty);
            set => SetValue(ColumnHeaderBackgroundProperty, value);
        }

        public Brush ColumnHeaderHoverBackground
        {
            get => (Brush)GetValue(ColumnHeaderHoverBackgroundProperty);
            set => SetValue(ColumnHeaderHoverBackgroundProperty, value);
        }

        public Brush ColumnHeaderBorderBrush
        {
            get => (Brush)GetValue(ColumnHeaderBorderBrushProperty);
            set => SetValue(ColumnHeaderBorderBrushProperty, value);
        }

        public Brush ColumnHeaderForeground
        {
            get => (Brush)GetValue(ColumnHeaderForegroundProperty);
            set => SetValue(ColumnHeaderForegroundProperty, value);
		}

        public Brush RowStrikeLineBrush
        {
            get => (Brush)GetValue(RowStrikeLineBrushProperty);
            set => SetValue(RowStrikeLineBrushProperty, value);
		}

        public Brush SortArrowBackground
        {
            get => (Brush)GetValue(SortArrowBackgroundProperty);
            set => SetValue(SortArrowBackgroundProperty, value);
		}

        public Style FilterControlStyle
        {
            get => (Style)GetValue(FilterControlStyleProperty);
            set => SetValue(FilterControlStyleProperty, value);
        }
		public Cursor RowCursor
        {
            get => (Cursor)GetValue(RowCursorProperty);
            set => SetValue(RowCursorProperty, value);
        }

        public GridBoxSortIdentifier[] VisualSortings
        {
            get => (GridBoxSortIdentifier[])GetValue(VisualSortingsProperty);
            set => SetValue(VisualSortingsProperty, value);
        }

        public Boolean IsTwoStateSortingMode
		{
            get => (Boolean)GetValue(IsTwoStateSortingModeProperty);
            set => SetValue(IsTwoStateSortingModeProperty, value);
		}

        public ICommand RowDoubleClickCommand
        {
            get => (ICommand)GetValue(RowDoubleClickCommandProperty);
            set => SetValue(RowDoubleClickCommandProperty, value);
        }

        public Boolean IsManualFilterAndSort
        {
            get => (Boolean)GetValue(IsManualFilterAndSortProperty);
            set => SetValue(IsManualFilterAndSortProperty, value);
        }

        /// <summary>
        /// Example: if the setting is Control|Shift and only Control is down, the masked value is
        /// Control, so the result is false.
        /// </summary>
        private Boolean MultipleSortKeyboardModifiersPressed => (Keyboard.Modifiers & MultipleSortKeyboardModifiers) == MultipleSortKeyboardModifiers;

        /// <summary>
        /// Offset of the grid's scroll viewer. It reads 0 before the template is applied, and a
        /// value set before then is kept for OnApplyTemplate to replay.
        /// </summary>
        internal Double HorizontalViewportOffset
        {
            get
            {
                if (_scrollViewer == null)
                {
                    return 0;
                }

                return _scrollViewer.HorizontalOffset;
            }
            set
            {
                if (_scrollViewer == null)
                {
                    _initialHorizontalOffset = value;
                    return;
                }

                _initialHorizontalOffset = null;
                // The scroll is queued at Input priority on the current thread's dispatcher, so it
                // runs after layout and render work of higher priority that is already queued.
                Action action = () => _scrollViewer.ScrollToHorizontalOffset(value);

                Dispatcher.CurrentDispatcher
                    .BeginInvoke(action, DispatcherPriority.Input);
            }
        }
        /// <summary>
        /// A 1-pixel pen with flat caps, cached until HorizontalGridLinesBrush changes.
        /// </summary>
        internal Pen HorizontalGridLinePen
        {
            get
            {
                if (_horizontalGridLinePen == null)
                {
                    _horizontalGridLinePen = new Pen(HorizontalGridLinesBrush, 1.0)
                    {
                        EndLineCap = PenLineCap.Flat,
                        StartLineCap = PenLineCap.Flat
                    };
                }

                return _horizontalGridLinePen;
            }
        }

		internal Pen VerticalGridLinePen
        {
            get
            {
                if (_verticalGridLinePen == null)
                {
                    _verticalGridLinePen = new Pen(VerticalGridLinesBrush, 1.0)
                    {
                        EndLineCap = PenLineCap.Flat,
                        StartLineCap = PenLineCap.Flat
                    };
                }

                return _verticalGridLinePen;
            }
        }

        public static void SetOwningGridBox(DependencyObject element, GridBox value)
        {
            element.SetValue(OwningGridBoxProperty, value);
        }

        public static GridBox GetOwningGridBox(DependencyObject element)
        {
            return (GridBox)element.GetValue(OwningGridBoxProperty);
        }

        /// <summary>
        /// When rows exist, the DataGrid's ScrollIntoView is used with no item. With no rows,
        /// column positions are estimated instead, and the viewer is stepped until IsChildInView
        /// reports the column visible or the proposed offset stops changing.
        /// </summary>
        public void ScrollToColumn(DataGridColumn column)
        {
            if (Items.Count > 0)
            {
                ScrollIntoView(null, column);
                return;
            }

            Double lastOffset = _scrollViewer.ContentHorizontalOffset;
            Double newOffset;
            // Example: a 300-wide viewport at offset 0, and the target is the fourth of four
            // 100-wide columns. IsChildInView proposes 100, so the viewer scrolls there. The next
            // call proposes 100 again, which is close to the last offset, so the loop ends.
            while (!IsChildInView(column, out newOffset) && !lastOffset.IsCloseTo(newOffset))
            {
                _scrollViewer.ScrollToHorizontalOffset(newOffset);
                lastOffset = newOffset;
            }
        }

        /// <summary>
        /// The first application syncs _gridSort with the columns and publishes the sort. Later
        /// reapplications keep the sort state, re-find the scroll viewer and re-register with the
        /// layout storage when it has a different owner.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Skipped on reapplication, so a template change does not discard the user's current
            // sort.
            if (!_isTemplateApplied)
            {
                ResetSorting();
                ApplySorting();
            }

            // The scroll viewer is found by name inside the template's first visual child. If that
            // child is not a FrameworkElement, _scrollViewer is left as it was.
            var border = VisualTreeHelper.GetChild(this, 0) as FrameworkElement;
            if (border != null)
            {
                _scrollViewer = (System.Windows.Controls.ScrollViewer)border.FindName(DgScrollViewer);
                if (_initialHorizontalOffset != null)
                {
                    HorizontalViewportOffset = _initialHorizontalOffset.Value;
                }
            }

            // The storyboard is looked up only the first time and then reused. Its target name is
            // read again on every application.
            _highlightColumnStoryboard = _highlightColumnStoryboard ?? (Storyboard)Template.Resources[HighlightColumnStoryboardName];
            _highlightColumnTargetName = Storyboard.GetTargetName(_highlightColumnStoryboard);

            if (LayoutStorage != null && LayoutStorage.Owner != this)
            {
                LayoutStorage.SetOwnerGrid(this);
            }
            // Set last, so OnLayoutStoragePropertyChanged starts handing the grid to a new storage
            // only after this method has done so once.
            _isTemplateApplied = true;
        }

        /// <summary>
        /// Called before a layout restore so that restored columns start from an empty sort.
        /// EndLayoutRestore must follow to rebuild the filters and the sort from the restored
        /// column values.
        /// </summary>
        internal void BeginLayoutRestore()
        {
            ClearSorting();
        }

        internal void EndLayoutRestore()
        {
            RefreshFilterList();
            ResetSorting();
            ApplySorting();
        }

        /// <summary>
        /// Empties the current sort state in _gridSort and republishes. This clears the columns'
        /// visual SortDirection and the published descriptions.
        /// </summary>
        internal void ClearSorting()
        {
            _gridSort.Reset();
            ApplySorting();
        }

        /// <summary>
        /// Rows are GridBoxRow containers that receive this grid when they are created.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridBoxRow(this);
        }

        /// <summary>
        /// A Tab whose focused element is not below this grid in the visual or logical tree is
        /// dropped here, so base DataGrid tab handling never runs for it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                // The focused element may be a UIElement or a ContentElement. Both are
                // DependencyObjects, so either can start the walk up the tree.
                var focusedElement = (DependencyObject)(Keyboard.FocusedElement as UIElement) ?? Keyboard.FocusedElement as ContentElement;
                if (focusedElement != null && !CheckIsVisualChild(focusedElement, this))
                {
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Escape clears the selection: Single mode nulls SelectedItem, and Extended mode empties
        /// the base selection.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
		{
            base.OnKeyUp(e);
            if (e.Key == Key.Escape)
            { 
                switch (SelectionMode)
                {
                    case DataGridSelectionMode.Single: SelectedItem = null; return;
                    // The base collection is cleared rather than the bindable SelectedItems copy.
                    // The copy is then refreshed through OnSelectionChanged.
                    case DataGridSelectionMode.Extended: base.SelectedItems.Clear(); return;
                }    
            }
        }

        /// <summary>
        /// A grid font change is pushed to every column that still follows the grid's font.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == TextElement.FontFamilyProperty)
            {
                UpdateChildColumnFontFamily();
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// The event is marked handled so that the DataGrid's own collection-view sorting does not
        /// run; _gridSort decides the sort instead. Without multi-sort enabled and its modifiers
        /// held, the click replaces any existing sort.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs e)
        {
            e.Handled = true;

            var column = new Column(e.Column);

            if (!MultipleColumnSorting || !MultipleSortKeyboardModifiersPressed)
            {
                _gridSort.Reset();
            }

            _gridSort.SetSortDirection(column, column.GetNextSortDirection());
            ApplySorting();
        }

        /// <summary>
        /// Republishes the selection as a new list each time, so a two-way bound source always
        /// receives a new instance. The flag stops SelectedItemsChanged from echoing the change
        /// back.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            _selectedItemsChanging = true;
            try
            {
                SelectedItems = new List<Object>(base.SelectedItems.Cast<object>());
            }
            finally
            {
                _selectedItemsChanging = false;
            }
        }

        /// <summary>
        /// Applies a SelectedItems value written from outside (for example, through a binding) to
        /// the base selection. It is ignored for a null list, for Single selection mode, and while
        /// OnSelectionChanged is the writer.
        /// </summary>
        private static void SelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as GridBox;
            if (grid == null || grid.SelectedItems == null || grid._selectedItemsChanging || grid.SelectionMode.Equals(DataGridSelectionMode.Single))
            {
                return;
            }

            // GridBox derives from DataGrid, which is a MultiSelector, so this cast always
            // succeeds here.
            var selector = d as MultiSelector;
            // The requested items are copied first. Clearing and adding to the base selection goes
            // through OnSelectionChanged, which replaces SelectedItems with a new list partway
            // through this loop.
            var items = grid.SelectedItems.Cast<object>().ToList();

            selector.SelectedItems.Clear();

            foreach (var item in items)
            {
                selector.SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Re-running the ItemsSource coercion lets a mode switch wrap or unwrap the current source
        /// right away.
        /// </summary>
        private static void IsManualFilterAndSortChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            dependencyObject.CoerceValue(ItemsSourceProperty);
        }

        /// <summary>
        /// Null passes through, and so does any value in manual mode. Otherwise the previous
        /// wrapper is disposed and a new one is built from the dispatcher, the raw source and both
        /// subjects. A new wrapper is built on every coercion, even for the same source.
        /// </summary>
        private static Object OnCoerceItemsSourceProperty(DependencyObject d, Object baseValue)
        {
            if (baseValue == null)
            {
                return null;
            }

            var gridBox = d as GridBox;
            if (gridBox == null || gridBox.IsManualFilterAndSort)
            {
                return baseValue;
            }

            if (gridBox._currentFilteredSortedItemsSource != null)
            {
                gridBox._currentFilteredSortedItemsSource.Dispose();
                gridBox._currentFilteredSortedItemsSource = null;
            }

            var filteredSortedItemsSource = AbstractListExtensions.CreateFilteredSortedItemsSource(gridBox.Dispatcher, baseValue, gridBox._sortingSubject, gridBox._filtersSubject);
            gridBox._currentFilteredSortedItemsSource = filteredSortedItemsSource as IDisposable;
            return filteredSortedItemsSource;
        }

        /// <summary>
        /// Walks up from the child using the visual parent for Visual and Visual3D nodes and the
        /// logical parent for all others, such as ContentElements. It returns true once the walk
        /// reaches the grid.
        /// </summary>
        static private bool CheckIsVisualChild(DependencyObject child, GridBox parent)
        {
            for (var current = child; current != null; current = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (Equals(current, parent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Before the template is applied this does nothing, and OnApplyTemplate performs the
        /// hand-off instead.
        /// </summary>
        private static void OnLayoutStoragePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as GridBox;
            if (grid != null && grid._isTemplateApplied && grid.LayoutStorage != null)
            {
                grid.LayoutStorage.SetOwnerGrid(grid);
            }
        }

        /// <summary>
        /// Both the old and the new menu are passed on so that the DataContext binding can be moved
        /// from one to the other.
        /// </summary>
        private static void OnRowContextMenuChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridBox)d;
            var oldContextMenu = (ContextMenu)e.OldValue;
            var newContextMenu = (ContextMenu)e.NewValue;
            grid.UpdateDataContextBindingOfRowMenu(oldContextMenu, newContextMenu);
        }

        /// <summary>
        /// Handles VisualSortings values written from outside. It returns early while ApplySorting
        /// is writing the property itself, which the latch reports, and when there are no columns.
        /// </summary>
        private static void OnVisualSortingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridBox)d;
            if (grid.Columns == null || grid._visualSortingCountDownLatch.IsClosed)
            {
                return;
            }

            var sortings = (GridBoxSortIdentifier[])e.NewValue ?? new GridBoxSortIdentifier[0];

            // Only columns with a non-empty ColumnKey can be addressed. Two columns with the same
            // key make ToDictionary throw.
            var columnsByKeys = grid.Columns.Where(x => !String.IsNullOrEmpty(x.GetValue(GridBoxColumn.ColumnKeyProperty) as String))
                .ToDictionary(x => x.GetValue(GridBoxColumn.ColumnKeyProperty) as String, x => x);

            var newSorts = new List<DataGridColumn>(sortings.Length);
            foreach (var sorting in sortings)
            {
                DataGridColumn column;

                // A key that matches no column throws, and no sort is applied for that value.
                if (!columnsByKeys.TryGetValue(sorting.ColumnKey, out column))
                {
                    throw new InvalidOperationException(
                        "Applied sorting column key is absent in the grid column collection");
                }

                column.SortDirection = sorting.ListSortDirection;
                newSorts.Add(column);
            }

            // Example: [("Name", Ascending), ("Age", Descending)] sets those two directions and
            // passes the columns in that order to ApplySorting. ApplySorting resets _gridSort, so
            // every other column loses its sort.
            grid.ApplySorting(newSorts.ToArray());
        }

        /// <summary>
        /// Removes every input binding whose command is the old command. It then binds a non-null
        /// new command to the Return key.
        /// </summary>
        private static void OnRowDoubleClickCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var grid = obj as GridBox;
            if (grid == null)
            {
                return;
            }

            var oldCmd = (ICommand)e.OldValue;
            grid.RemoveInputBindings(oldCmd);

            var newCmd = (ICommand)e.NewValue;
            if (e.NewValue == null)
            {
                return;
            }
            grid.InputBindings.AddRange(new[] { new KeyBinding(newCmd, new KeyGesture(Key.Return)) });
        }

        /// <summary>
        /// An evaluator set through ValueEvaluatorProperty takes precedence. Otherwise a bound
        /// column gets one built from its Binding. Any other column yields null, and its sort
        /// description is then built without an evaluator.
        /// </summary>
        private static IValueEvaluator GetValueEvaluator(DataGridColumn column)
        {
            var evaluator = column.GetValue(GridBoxColumn.ValueEvaluatorProperty) as IValueEvaluator;
            if (evaluator == null)
            {
                var boundColumn = column as DataGridBoundColumn;
                if (boundColumn != null)
                {
                    evaluator = new GridBoxAdvancedValueEvaluator(boundColumn.Binding);
                }
            }

            return evaluator;
        }

        /// <summary>
        /// A null gridBox detaches the column: the owner is cleared and the font handler is
        /// removed. In both cases the font is synced afterwards.
        /// </summary>
        private static void AssignGrid(DataGridColumn column, GridBox gridBox)
        {
            if (gridBox != null)
            {
                column.SetValue(GridBoxColumn.GridOwnerProperty, gridBox);
                column.AddPropertyChangedHandler(TextElement.FontFamilyProperty, OnColumnFontFamilyChanged);
            }
            else
            {
                column.ClearValue(GridBoxColumn.GridOwnerProperty);
                column.RemovePropertyChangedHandler(TextElement.FontFamilyProperty, OnColumnFontFamilyChanged);
            }
            SyncForFamilyWithParentGrid(column);
        }

        private static void OnColumnFontFamilyChanged(Object sender, EventArgs e)
        {
            SyncForFamilyWithParentGrid((DataGridColumn)sender);
        }

        /// <summary>
        /// Acts only when the column's FontFamily still has its default value or was set earlier by
        /// this method. A font set on the column in any other way is left alone.
        /// </summary>
        private static void SyncForFamilyWithParentGrid(DataGridColumn column)
        {
	        var valueSource = DependencyPropertyHelper.GetValueSource(column, TextElement.FontFamilyProperty);
            if (valueSource.BaseValueSource == BaseValueSource.Default || GridBoxColumn.GetIsSyncedWithOwnerGrid(column))
            {
                var gridBox = GridBoxColumn.GetGridOwner(column);
                // A detached column drops the copied font and the flag, so it falls back to its
                // default font.
                if (gridBox == null)
                {
                    column.ClearValue(TextElement.FontFamilyProperty);
                    column.ClearValue(GridBoxColumn.IsSyncedWithOwnerGridProperty);
                    return;
                }

                // After this the value source is no longer Default, so the flag is what lets later
                // syncs keep updating the font.
                column.SetValue(TextElement.FontFamilyProperty, TextElement.GetFontFamily(gridBox));
                GridBoxColumn.SetIsSyncedWithOwnerGrid(column, true);
            }
        }

        /// <summary>
        /// Estimates the target's position from the column widths instead of using realized
        /// headers. Frozen columns always count as in view. Otherwise it returns whether the column
        /// fits inside the scrollable viewport, and if not, it sets the offset to scroll to.
        /// </summary>
        private Boolean IsChildInView(DataGridColumn column, out Double newHorizontalOffset)
        {
            newHorizontalOffset = 0;

            if (column.IsFrozen)
            {
                return true;
            }

            var averageWidth = GetAverageColumnWidth();

            var frozenColumnsWidth = 0.0;
            var unfrozenColumnsWidth = 0.0;
            
            // Sums the widths of the visible columns up to and including the target in display
            // order, kept separately for frozen and scrollable columns. The scrollable sum is the
            // target's right edge in scrollable content.
            foreach (var currentColumn in Columns.Where(x => x.Visibility == Visibility.Visible && x.DisplayIndex <= column.DisplayIndex).OrderBy(x => x.DisplayIndex).ToArray())
            {
                if (currentColumn.IsFrozen)
                {
                    frozenColumnsWidth += GetEstimatedColumnWidth(currentColumn, averageWidth);
                }
                else
                {
                    unfrozenColumnsWidth += GetEstimatedColumnWidth(currentColumn, averageWidth);
                }
            }

            // Frozen columns take up the viewport's left part. If they fill it entirely, there is
            // nothing to scroll to, so the column is reported as in view.
            var viewportWidth = _scrollViewer.ViewportWidth - frozenColumnsWidth;
            if (viewportWidth < 0)
            {
                return true;
            }

            var columnWidth = GetEstimatedColumnWidth(column, averageWidth);
            var unfrozenColumnsStartX = unfrozenColumnsWidth - columnWidth;
            var leftPointViewport = _scrollViewer.ContentHorizontalOffset;
            var rightPointViewport = _scrollViewer.ContentHorizontalOffset + viewportWidth;

            // If the column starts right of the viewport's left edge and ends before its right
            // edge, it is in view. If it ends past the right edge, the offset aligns its right
            // edge with the viewport, or its left edge when the column is wider than the viewport.
            if (unfrozenColumnsStartX > leftPointViewport)
            {
                if (unfrozenColumnsWidth < rightPointViewport)
                {
                    return true;
                }

                if (columnWidth > viewportWidth)
                {
                    newHorizontalOffset = unfrozenColumnsStartX;
                }
                else
                {
                    newHorizontalOffset = unfrozenColumnsWidth - viewportWidth;
                }

                return false;
            }
            else
            {
                newHorizontalOffset = unfrozenColumnsStartX;
                return false;

            }
        }

        /// <summary>
        /// Hidden columns count as 0. A known display width is used as is. An unknown one gets the
        /// average, clamped to the column's limits: an average of 80 with a MinWidth of 100 gives
        /// 100.
        /// </summary>
        private Double GetEstimatedColumnWidth(DataGridColumn column, Double averageWidth)
        {
            var visibility = column.Visibility;
            if (visibility != Visibility.Visible)
            {
                return 0;
            }

            if (!Double.IsNaN(column.Width.DisplayValue))
            {
                return column.Width.DisplayValue;
            }

            return Math.Min(Math.Max(averageWidth, column.MinWidth), column.MaxWidth);
        }

        /// <summary>
        /// Averages only visible columns whose display width is known. With none, it returns 0, and
        /// estimates then fall back to each column's MinWidth clamp.
        /// </summary>
        private Double GetAverageColumnWidth()
        {
            var width = 0.0;
            var count = 0;

            foreach (var currentColumn in Columns)
            {
                if (currentColumn.Visibility != Visibility.Visible)
                {
                    continue;
                }

                if (!Double.IsNaN(currentColumn.Width.DisplayValue))
                {
                    width += currentColumn.Width.DisplayValue;
                    count++;
                }
            }

            if (count == 0)
            {
                return 0;
            }

            return width / count;
        }

        private void UpdateChildColumnFontFamily()
        {
            foreach (var column in Columns)
            {
                SyncForFamilyWithParentGrid(column);
            }
        }

        /// <summary>
        /// Records each column's default direction, resets the current sort, and then loads any
        /// SortDirection already set on the columns. This lets sorts declared in markup or restored
        /// from a layout survive the reset.
        /// </summary>
        private void ResetSorting()
        {
            if (Columns == null)
            {
                return;
            }

            foreach (var column in Columns)
            {
                _gridSort.SetDefaultSortDirection(new Column(column), column.GetValue(GridBoxColumn.DefaultSortDirectionProperty) as ListSortDirection?);
            }
            _gridSort.Reset();

            foreach (var column in Columns.Where(column => column.SortDirection.HasValue))
            {
                _gridSort.SetSortDirection(new Column(column), column.SortDirection);
            }
	    }

        private void OnFilterChangedCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            RefreshFilterList();
        }

        /// <summary>
        /// Collects the ColumnKey, filter and mode of every column and skips columns without a
        /// filter. Manual filters go to the Filters property. Auto filters are published to
        /// _filtersSubject for the wrapped items source.
        /// </summary>
        private void RefreshFilterList()
        {
            var filters = Columns
                .Select(c => new Tuple<string, IFilter, FilteringMode>(((String)c.GetValue(GridBoxColumn.ColumnKeyProperty)), (IFilter)c.GetValue(GridBoxColumn.FilterProperty), (FilteringMode)c.GetValue(GridBoxColumn.FilteringModeProperty)))
                .Where(c => c.Item2 != null)
                .Select(c => new Tuple<GridBoxFilterDescription, FilteringMode>(new GridBoxFilterDescription(c.Item1, c.Item2), c.Item3))
                .ToArray();

            Filters = new GridBoxFilters(
                filters
                    .Where(f => f.Item2 == FilteringMode.Manual)
                    .Select(c => c.Item1));

            _filtersSubject.OnNext(new GridBoxFilters(
                filters
                    .Where(f => f.Item2 == FilteringMode.Auto)
                    .Select(c => c.Item1)));
        }

        /// <summary>
        /// Replaces the sort state with the given columns' current SortDirection, in array order.
        /// Columns owned by another grid or by none are skipped.
        /// </summary>
        private void ApplySorting(DataGridColumn[] newSort)
        {
            _gridSort.Reset();
            foreach (var column in newSort.Where(column => GridBoxColumn.GetGridOwner(column) == this))
            {
                _gridSort.SetSortDirection(new Column(column), column.SortDirection);
            }
            ApplySorting();
        }

        /// <summary>
        /// Republishes the whole sort state and does nothing when there are no columns. First each
        /// column's header arrow is set from the visual description, then the real descriptions are
        /// merged with the defaults and split by mode.
        /// </summary>
        private void ApplySorting()
        {
            if (Columns == null || Columns.Any() == false)
            {
                return;
            }

            foreach(var column in Columns)
            {
                SortDescription visualSortDescription;

                if (_gridSort.TryGetVisualSortDescription(new Column(column), out visualSortDescription))
                {
                    column.SortDirection = visualSortDescription.Direction;
                }
                else
                {
                    column.SortDirection = null;
                }
            }

            // CreateGridBoxSortDescriptions is lazy and is enumerated here once, through ToArray.
            var gridBoxDescriptions = SortDescriptions.ReintegrateWithDefaultSort(CreateGridBoxSortDescriptions())
                .ToArray();

            SortDescriptions = new SortDescriptions(SortDescriptions.GetManualSortDescriptions(gridBoxDescriptions));
            _sortingSubject.OnNext(new SortDescriptions(SortDescriptions.GetAutoSortDescriptions(gridBoxDescriptions)));

            // The latch makes OnVisualSortingsChanged ignore this write. SetCurrentValue keeps any
            // binding on VisualSortings in place.
            using (_visualSortingCountDownLatch.Enter())
            {
                // Entries that still carry a default direction, and keyless columns, are left out.
                // VisualSortings therefore lists only sorts the user chose.
                var visualSortings = gridBoxDescriptions
                    .Where(x => !x.DefaultSortDirection.HasValue && x.ColumnKey != null)
                    .Select(x => new GridBoxSortIdentifier(x.ColumnKey, x.SortDescription.Direction))
                    .ToArray();

                SetCurrentValue(VisualSortingsProperty, visualSortings);
            }
        }

        /// <summary>
        /// Yields a description only for columns that _gridSort has a real sort for, in _gridSort's
        /// sort order.
        /// </summary>
        private IEnumerable<GridBoxSortDescription> CreateGridBoxSortDescriptions()
        {
            foreach (var column in Columns.OrderBy(i => _gridSort.GetSortOrder(new Column(i))))
            {
                SortDescription description;
                if (_gridSort.TryGetRealSortDescription(new Column(column), out description))
                {
                    yield return CreateGridBoxSortDescription(column, description);
                }
            }
        }

        /// <summary>
        /// Once a column's default sort has been overridden, its default direction and order are
        /// passed as null. The description then counts as a user sort and appears in
        /// VisualSortings.
        /// </summary>
        private GridBoxSortDescription CreateGridBoxSortDescription(DataGridColumn column, SortDescription description)
        {
            var evaluator = GetValueEvaluator(column);
            var hasDefaultSortWasOverrided = _gridSort.DefaultSortWasOverrided(new Column(column));

            return evaluator == null
                ? new GridBoxSortDescription(description, column.GetValue(GridBoxColumn.ColumnKeyProperty) as String,
                    hasDefaultSortWasOverrided ? null : column.GetValue(GridBoxColumn.DefaultSortDirectionProperty) as ListSortDirection?,
                    hasDefaultSortWasOverrided ? null : column.GetValue(GridBoxColumn.DefaultSortOrderProperty) as Int32?)

                : new GridBoxSortDescription(description, (SortingMode)column.GetValue(GridBoxColumn.SortingModeProperty), 
                    evaluator, column.GetValue(GridBoxColumn.ColumnKeyProperty) as String,
                    hasDefaultSortWasOverrided ? null : column.GetValue(GridBoxColumn.DefaultSortDirectionProperty) as ListSortDirection?, 
                    hasDefaultSortWasOverrided ? null : column.GetValue(GridBoxColumn.DefaultSortOrderProperty) as Int32?);
        }

        /// <summary>
        /// In full-row selection, a right-click selects the clicked row's item unless it is already
        /// selected, so right-clicking inside a multi-selection keeps it. The cell is checked
        /// first, and its DataContext is taken as the row's item.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                return;
            }

            var cell = ViewUtilities.TryFindParentOrSelf<DataGridCell>(e.OriginalSource);
            if (cell != null)
            {
                SelectItemIfNotSelected(cell.DataContext);
                return;
            }

            var row = ViewUtilities.TryFindParentOrSelf<DataGridRow>(e.OriginalSource);
            if (row != null)
            {
                SelectItemIfNotSelected(row.Item);
            }
        }

        void OnNavigateToColumn(object sender, ExecutedRoutedEventArgs e)
        {
            var column = (DataGridColumn)e.Parameter;
            AnimateNavigationToColumn(column);
        }

        /// <summary>
        /// Finds the realized header of the column and plays the highlight storyboard on the
        /// header's child that has the storyboard's target name. Nothing happens when no header
        /// exists for the column.
        /// </summary>
        void AnimateNavigationToColumn(DataGridColumn column)
        {
            var columnHeader = ViewUtilities.FindChildrenOfType<DataGridColumnHeader>(this).FirstOrDefault(p => p.Column == column);
            if (columnHeader != null)
            {
                ViewUtilities
                    .FindChildOfType<FrameworkElement>(columnHeader, _highlightColumnTargetName)
                    .BeginStoryboard(_highlightColumnStoryboard);
            }
        }

        /// <summary>
        /// Assigning SelectedItem makes this item the selected one when the bindable selection does
        /// not already contain it or is null.
        /// </summary>
        private void SelectItemIfNotSelected(object item)
        {
            if (SelectedItems == null || !SelectedItems.Contains(item))
            {
                SelectedItem = item;
            }
        }

        /// <summary>
        /// Only when BindRowMenuDataContextToGridDataContext is set does the new menu get its
        /// DataContext bound to the grid's DataContext, with the old menu's binding cleared.
        /// </summary>
        private void UpdateDataContextBindingOfRowMenu(FrameworkElement oldMenu, FrameworkElement newMenu)
        {
            if (BindRowMenuDataContextToGridDataContext)
            {
                CreateBinding(DataContextProperty, oldMenu, newMenu);
            }
        }

        /// <summary>
        /// The binding uses this grid as Source and the same property as Path, so the target
        /// follows the grid's value for that property.
        /// </summary>
        private void CreateBinding(DependencyProperty property, DependencyObject oldObject, DependencyObject newObject)
        {
            if (oldObject != null)
            {
                BindingOperations.ClearBinding(oldObject, property);
            }

            if (newObject != null)
            {
                var binding = new Binding
                {
                    Source = this,
                    Path = new PropertyPath(property)
                };
                BindingOperations.SetBinding(newObject, property, binding);
            }
        }

        /// <summary>
        /// Runs backwards so that RemoveAt does not shift entries that have not been checked yet.
        /// </summary>
        private void RemoveInputBindings(ICommand boundCommand)
        {
            for (var i = InputBindings.Count - 1; i >= 0; i--)
            {
                if (InputBindings[i].Command == boundCommand)
                {
                    InputBindings.RemoveAt(i);
                }
            }
        }
    }
}
