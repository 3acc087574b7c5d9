using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

namespace BrariVan.Controls
{
	/// <summary>
	/// Attached Datagrid Properties
	/// </summary>
	public static class DataGridProperties
	{
		#region Public API

		#region Properties

		/// <summary>
		/// This only stores the command on a row. Nothing in this class invokes it, so a row style
		/// or handler has to read it on double click.
		/// </summary>
		public static readonly DependencyProperty RowDoubleClickCommandProperty =
			DependencyProperty.RegisterAttached("RowDoubleClickCommand", typeof(ICommand), typeof(DataGridProperties));

		/// <summary>
		/// Assits datagrid in binding the command for row double click.
		/// </summary>
		/// <param name="element">DataGridRow that is to be bound to a command</param>
		/// <param name="value">ICommand object that is to be bound onto the row</param>
		public static void SetRowDoubleClickCommand(DataGridRow element, ICommand value)
		{
			// The DataGridRow parameter type limits XAML use of this attached property to rows.
			element.SetValue(RowDoubleClickCommandProperty, value);
		}

		/// <summary>
		/// Gets the ICommand object that is bound.
		/// </summary>
		/// <param name="element">DataGridRow</param>
		/// <returns>ICommand that is bound to the row double click event.</returns>
		public static ICommand GetRowDoubleClickCommand(DataGridRow element)
		{
			return (ICommand)element.GetValue(RowDoubleClickCommandProperty);
		}

		/// <summary>
		/// Defaults to false.
		/// </summary>
		public static readonly DependencyProperty RowIsStrikeThroughProperty =
			DependencyProperty.RegisterAttached("RowIsStrikeThrough", typeof(bool), typeof(DataGridProperties));

		/// <summary>
		/// Sets whether the row is shown struck through.
		/// </summary>
		/// <param name="element">GataGridRow</param>
		/// <param name="value">True if the row is struck through.</param>
		public static void SetRowIsStrikeThrough(DataGridRow element, bool value)
		{
			element.SetValue(RowIsStrikeThroughProperty, value);
		}

		/// <summary>
		/// Gets whether the row is shown struck through.
		/// </summary>
		/// <param name="element">DataGridRow</param>
		/// <returns>True if the row is struck through.</returns>
		public static bool GetRowIsStrikeThrough(DataGridRow element)
		{
			return (bool)element.GetValue(RowIsStrikeThroughProperty);
		}

		/// <summary>
		/// Defaults to true, so headers count as normal unless set to false explicitly.
		/// </summary>
		public static readonly DependencyProperty IsNormalHeaderProperty =
			DependencyProperty.RegisterAttached("IsNormalHeader", typeof(bool), typeof(DataGridProperties), new PropertyMetadata(true));

		/// <summary>
		/// Sets if the header column contains normal header.
		/// </summary>
		/// <param name="element">DataGridColumnHeader column</param>
		/// <param name="value">True if the header contains normal header information else false.</param>
		public static void SetIsNormalHeader(DataGridColumnHeader element, bool value)
		{
			element.SetValue(IsNormalHeaderProperty, value);
		}

		/// <summary>
		/// Checks if the header column holds normal header.
		/// </summary>
		/// <param name="element">DataGridColumnHeader for checking if normal header contents are contained by the header.</param>
		/// <returns>True if the header column contains a normal header.</returns>
		public static bool GetIsNormalHeader(DataGridColumnHeader element)
		{
			return (bool)element.GetValue(IsNormalHeaderProperty);
		}

		/// <summary>
		/// Defaults to a Thickness of zero on all sides.
		/// </summary>
		public static readonly DependencyProperty RowStrikeMarginProperty =
			DependencyProperty.RegisterAttached("RowStrikeMargin", typeof(Thickness), typeof(DataGridProperties));

		/// <summary>
		/// Sets the margin of the strike through of the row.
		/// </summary>
		/// <param name="element">DataGridRow</param>
		/// <param name="value">Margin of the strike through.</param>
		public static void SetRowStrikeMargin(DataGridRow element, Thickness value)
		{
			element.SetValue(RowStrikeMarginProperty, value);
		}

		/// <summary>
		/// Gets the margin of the strike through of the row.
		/// </summary>
		/// <param name="element">DataGridRow</param>
		/// <returns>Margin of the strike through.</returns>
		public static Thickness GetRowStrikeMargin(DataGridRow element)
		{
			return (Thickness)element.GetValue(RowStrikeMarginProperty);
		}

		/// <summary>
		/// Defaults to 1.0. No validation is registered, so values outside 0 to 1 are stored as
		/// given.
		/// </summary>
		public static readonly DependencyProperty RowCellOpacityProperty =
		DependencyProperty.RegisterAttached("RowCellOpacity", typeof(double), typeof(DataGridProperties), new PropertyMetadata(1.0));

		public static void SetRowCellOpacity(DataGridRow element, double value)
		{
			element.SetValue(RowCellOpacityProperty, value);
		}

		public static double GetRowCellOpacity(DataGridRow element)
		{
			return (double)element.GetValue(RowCellOpacityProperty);
		}

		/// <summary>
		/// This is attached to the DataGrid itself, not to its rows, and defaults to null.
		/// </summary>
		public static readonly DependencyProperty SelectedRowBackgroundProperty =
			DependencyProperty.RegisterAttached("SelectedRowBackground", typeof(Brush), typeof(DataGridProperties));

		public static void SetSelectedRowBackground(DataGrid dataGrid, Brush value)
		{
			dataGrid.SetValue(SelectedRowBackgroundProperty, value);
		}

		public static Brush GetSelectedRowBackground(DataGrid dataGrid)
		{
			return (Brush)dataGrid.GetValue(SelectedRowBackgroundProperty);
		}

		#endregion

		#endregion
	}
}
