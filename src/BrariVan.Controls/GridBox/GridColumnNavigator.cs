/*
 * Lists a GridBox's non-frozen columns in a popup and scrolls the grid to the column the user
 * picks. The grid is found by walking up the visual tree whenever the control's visual parent
 * changes. The popup and list box are taken from the template in OnApplyTemplate. The list is
 * rebuilt each time the popup opens, so column visibility and order are read fresh. A left mouse
 * press or Return on an enabled item closes the popup, scrolls the grid and then raises
 * NavigateToColumnCommand with that column.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BrariVan.Controls.GridBox
{
	[TemplatePart(Name = PopupName, Type = typeof (Popup))]
	[TemplatePart(Name = ListBoxName, Type = typeof (ListBox))]
	public class GridColumnNavigator : Control
	{
		/// <summary>
		/// These names must match the named parts in the control template, because OnApplyTemplate
		/// looks the parts up by them.
		/// </summary>
		public const string PopupName = "Part_ColumnsPopup";
		public const string ListBoxName = "Part_ListBox";

		/// <summary>
		/// Backs DataGrid, which OnVisualParentChanged fills with the nearest GridBox ancestor.
		/// </summary>
		public static readonly DependencyProperty DataGridProperty;
		public static readonly RoutedCommand NavigateToColumnCommand;

		private Popup _popup;
		private ListBox _listbox;

		static GridColumnNavigator()
		{
			DataGridProperty = DependencyProperty.Register("DataGrid", typeof (GridBox), typeof (GridColumnNavigator),
			                                               new PropertyMetadata());
			NavigateToColumnCommand = new RoutedUICommand(
				"NavigateToColumn",
				"NavigateToColumn",
				typeof (GridColumnNavigator));

			DefaultStyleKeyProperty.OverrideMetadata(
				typeof (GridColumnNavigator),
				new FrameworkPropertyMetadata(typeof (GridColumnNavigator)));
		}

		public GridBox DataGrid
		{
			get { return (GridBox)GetValue(DataGridProperty); }
			set { SetValue(DataGridProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			_popup = ViewUtilities.FindChildOfType<Popup>(this, PopupName);
			// Passing true as the last argument makes these handlers run even after the list box
			// has already marked the mouse or key event handled.
			_popup.AddHandler(MouseDownEvent, new MouseButtonEventHandler(GridColumnNavigatorMouseDown), true);
			_popup.AddHandler(KeyDownEvent, new KeyEventHandler(GridColumnNavigatorKeyDown), true);
			_popup.Opened += PopupOnOpened;

			// The list box is searched through the popup's logical children.
			_listbox = (ListBox)LogicalTreeHelper.FindLogicalNode(_popup, ListBoxName);
			base.OnApplyTemplate();
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			GridBox dataGrid;
			// Becomes null when no GridBox ancestor exists.
			DataGrid = ViewUtilities.TryFindParentInVisualTree<GridBox>(this, out dataGrid) ? dataGrid : null;
		}

		/// <summary>
		/// DataGrid is read without a null check, so it must be set before the popup opens. Visible
		/// columns come first in DisplayIndex order, then hidden ones by Header. For example,
		/// visible A (index 2) and B (index 0) with hidden Z and C give B, A, C, Z.
		/// </summary>
		protected virtual IEnumerable GetItemsSource()
		{
			var columns = DataGrid.Columns
			                      .Where(c => !c.IsFrozen && GridBoxColumn.GetIsVisibleInColumnNavigator(c))
			                      .ToArray();

			var visible = columns.Where(c => c.Visibility == Visibility.Visible)
			                     .OrderBy(c => c.DisplayIndex);

			var nonVisible = columns.Where(c => c.Visibility != Visibility.Visible)
			                        .OrderBy(c => c.Header);

			return visible.Concat(nonVisible);
		}

		/// <summary>
		/// Any column that is not a DataGridColumn becomes null. NavigateToColumn then skips
		/// scrolling, but the command is still raised with null.
		/// </summary>
		protected virtual void OnSelectItem(ListBoxItem item)
		{
			var column = item.DataContext as DataGridColumn;
			_popup.IsOpen = false;
			NavigateToColumn(DataGrid, column);
			RaiseNavigateToColumnCommand(column);
		}

		protected void RaiseNavigateToColumnCommand(DataGridColumn column)
		{
			// CanExecute and Execute route from this control, so command bindings on it or its
			// ancestors decide whether anything happens.
			if (NavigateToColumnCommand.CanExecute(column, this))
			{
				NavigateToColumnCommand.Execute(column, this);
			}
		}

		protected void UpdateListBoxItems()
		{
			_listbox.ItemsSource = GetItemsSource();
		}

		private static void NavigateToColumn(GridBox dataGrid, DataGridColumn gridColumn)
		{
			if (dataGrid != null && gridColumn != null)
			{
				dataGrid.ScrollToColumn(gridColumn);
			}
		}

		private void PopupOnOpened(object sender, EventArgs eventArgs)
		{
			UpdateListBoxItems();
		}

		private void GridColumnNavigatorMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				SelectItemIfNeeded(e.OriginalSource);
			}
		}

		private void GridColumnNavigatorKeyDown(object sender, KeyEventArgs e)
		{
			// Return and Escape are checked separately. Escape only closes the popup.
			if (e.Key == Key.Return)
			{
				SelectItemIfNeeded(e.OriginalSource);
			}

			if (e.Key == Key.Escape)
			{
				_popup.IsOpen = false;
			}
		}

		private void SelectItemIfNeeded(object source)
		{
			// Looks for the ListBoxItem at or above the element that raised the event. Clicks
			// outside any item, or on a disabled item, select nothing.
			var lbi = ViewUtilities.TryFindParentOrSelf<ListBoxItem>(source, el => Equals(el, _listbox));
			if (lbi != null && lbi.IsEnabled)
			{
				OnSelectItem(lbi);
			}
		}
	}
}
