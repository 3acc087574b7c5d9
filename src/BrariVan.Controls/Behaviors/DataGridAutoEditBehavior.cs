/*
 * Lets a single left press on a DataGrid cell focus and select it, and the release commit the
 * grid's pending edit. Rx queries expand each loaded row into its cells, and each cell into a
 * stream of press or release events. These per-cell subscriptions end when the row unloads. The
 * two subscriptions made on attach are disposed on detach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class DataGridAutoEditBehavior : Behavior<DataGrid>
	{
		#region Fields

		/// <summary>
		/// Holds the press and release subscriptions so that OnDetaching can dispose them.
		/// </summary>
		private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

		#endregion

		#region Method Overrides

		/// <summary>
		///   Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <remarks> Override this to hook up functionality to the AssociatedObject. </remarks>
		/// <inheritdoc />
		protected override void OnAttached()
		{
			base.OnAttached();

			// Emits a row each time it raises Loaded, from its LoadingRow until the grid's
			// UnloadingRow for that same row. Events that carry no row are skipped.
			var rowObservable =
				from loadingRow in Observable.FromEventPattern<DataGridRowEventArgs>(i => AssociatedObject.LoadingRow += i,
																					 i => AssociatedObject.LoadingRow -= i)
				let row = loadingRow.EventArgs.Row
				where row != null
				from rowInitialized in Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(i => row.Loaded += i,
																										i => row.Loaded -= i).TakeUntil(RowUnloading(row))
				select row;
			// Each emitted row is expanded into the DataGridCell children found in it at that
			// moment, each paired with the row.
			var cellObservable =
				from row in rowObservable
				from cell in ViewUtilities.FindChildrenOfType<DataGridCell>(row, i => true)
				where cell != null
				select new EditingItem { _Cell = cell, _Row = row };
			var mouseDownCellObservable =
				from item in cellObservable
				from itemEvent in Observable.FromEventPattern<System.Windows.Input.MouseButtonEventHandler, System.Windows.Input.MouseEventArgs>(
					i => item._Cell.PreviewMouseLeftButtonDown += i, i => item._Cell.PreviewMouseLeftButtonDown -= i).TakeUntil(RowUnloaded(item._Row))
				select item;
			// The two streams subscribe to cellObservable separately, so each builds its own
			// LoadingRow and Loaded subscriptions.
			var mouseUpCellObservable =
				from item in cellObservable
				from itemEvent in Observable.FromEventPattern<System.Windows.Input.MouseButtonEventHandler, System.Windows.Input.MouseEventArgs>(
					i => item._Cell.PreviewMouseLeftButtonUp += i, i => item._Cell.PreviewMouseLeftButtonUp -= i).TakeUntil(RowUnloaded(item._Row))
				select item;
			// Each subscription holds handlers on the cells of rows that are still loaded; disposing
			// it removes them all.
			_subscriptions.Add(mouseDownCellObservable.Subscribe(OnStartEditing));
			_subscriptions.Add(mouseUpCellObservable.Subscribe(OnFinishEditing));
		}

		/// <summary>
		///   Called when the behavior is being detached from its AssociatedObject,
		///   but before it has actually occurred.
		/// </summary>
		/// <remarks> Override this to unhook functionality from the AssociatedObject. </remarks>
		/// <inheritdoc />
		protected override void OnDetaching()
		{
			foreach (var subscription in _subscriptions)
			{
				subscription.Dispose();
			}
			_subscriptions.Clear();
			// Subscriptions are disposed before base.OnDetaching, while AssociatedObject, which
			// the unsubscribe lambdas use, is still set.
			base.OnDetaching();
		}

		#endregion

		#region Methods

		private IObservable<EventPattern<DataGridRowEventArgs>> RowUnloading(DataGridRow row)
		{
			return Observable.FromEventPattern<DataGridRowEventArgs>(i => AssociatedObject.UnloadingRow += i,
																	 i => AssociatedObject.UnloadingRow -= i)
							 .Where(e => e.EventArgs.Row == row);
		}

		private static IObservable<EventPattern<RoutedEventArgs>> RowUnloaded(DataGridRow row)
		{
			return Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(i => row.Unloaded += i, i => row.Unloaded -= i);
		}

		private void OnStartEditing(EditingItem item)
		{
			var cell = item._Cell;
			var row = item._Row;
			// A cell that is already editing or is read-only is left as it is.
			if (cell.IsEditing || cell.IsReadOnly)
			{
				return;
			}

			if (!cell.IsFocused)
			{
				cell.Focus();
			}

			// In FullRow mode the row is selected; in the other selection units the cell itself is
			// selected.
			if (AssociatedObject.SelectionUnit != DataGridSelectionUnit.FullRow)
			{
				if (!cell.IsSelected)
				{
					cell.IsSelected = true;
				}
			}
			else
			{
				if (!row.IsSelected)
				{
					row.IsSelected = true;
				}
			}
		}

		private void OnFinishEditing(EditingItem item)
		{
			// Commits on every left release over a tracked cell, whether or not a cell was
			// editing.
			AssociatedObject.CommitEdit();
		}
		#endregion

		/// <summary>
		/// Pairs a cell with its row so that the press and release streams can end when that row
		/// unloads.
		/// </summary>
		private struct EditingItem
		{
			#region Fields

			public DataGridCell _Cell;
			public DataGridRow _Row;

			#endregion
		}
	}
}
