using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls
{
	/// <summary>
	/// Extension methods for MS DataGrid
	/// </summary>
	public static class DataGridExtensions
	{
		#region Public API

		/// <summary>
		/// Sorts the column, inverting the current column sort direction if the column
		/// already has one.
		/// </summary>
		/// 
		/// <param name="dataGrid">DataGrid</param>
		/// <param name="column">DataGridColumn to sort</param>
		/// <param name="columnName">Column name</param>
		/// <param name="defaultColumns">Default sort columns to be applied</param>
		/// <param name="currentSortDirection">sort direction used when the column has no sort direction yet</param>
		public static void SortWithInversedDirection(this DataGrid dataGrid,
			DataGridColumn column,
			string columnName,
			IEnumerable<SortDescription> defaultColumns,
			ListSortDirection currentSortDirection)
		{
			// An existing direction is flipped, so Ascending becomes Descending and Descending
			// becomes Ascending. Only a column with no direction yet takes currentSortDirection.
			dataGrid.IsNotNull();
			column.IsNotNull();
			columnName.IsNotNull();
			defaultColumns.IsNotNull();

			var sortDirection = column.SortDirection.HasValue
				? column.SortDirection.Value == ListSortDirection.Ascending
					? ListSortDirection.Descending
					: ListSortDirection.Ascending
				: currentSortDirection;
			// The column's arrow is set here and the view's sort is replaced by the call below.
			// Both steps are needed to keep the header and the data in step.
			column.SortDirection = sortDirection;
			dataGrid.SortByColumnName(columnName, defaultColumns, sortDirection);
		}

		/// <summary>
		/// Sorts the data grid on a single column
		/// </summary>
		/// 
		/// <param name="dataGrid">DataGrid</param>
		/// <param name="columnName">Column name</param>
		/// <param name="defaultColumns">Default sort columns to be applied</param>
		/// <param name="sortDirection">data grid sort direction</param>
		public static void SortByColumnName(this DataGrid dataGrid,
			string columnName,
			IEnumerable<SortDescription> defaultColumns,
			ListSortDirection sortDirection)
		{
			dataGrid.IsNotNull();
			columnName.IsNotNull();
			defaultColumns.IsNotNull();

			// The chosen column becomes the only primary sort. Defaults follow it unless they name
			// the same property.
			var columns = new List<SortDescription>
				{
					new SortDescription(columnName, sortDirection)
				};

			dataGrid.SortByDescription(columns, defaultColumns);
		}

		/// <summary>
		/// Sorts the DataGrid by passed description. defaultColumns is applied if the description does not contain
		/// all passed column names in defaultColumnNames
		/// </summary>
		/// <param name="self">DataGrid to be sorted</param>
		/// <param name="descriptionCollection">Columns to be applied as sort description</param>
		/// <param name="defaultColumnNames">The default column names to be applied if the descriptionCollection does not contain
		/// all default column names</param>
		/// <exception cref="ArgumentNullException">Thrown when self, descriptionCollection, defaultColumnNames are null</exception>
		public static void SortByDescription(this DataGrid self,
			IEnumerable<SortDescription> descriptionCollection,
			IEnumerable<SortDescription> defaultColumnNames)
		{
			self.ArgumentIsNotNull("self");
			descriptionCollection.ArgumentIsNotNull("descriptionCollection");
			defaultColumnNames.ArgumentIsNotNull("defaultColumnNames");

			// This query is lazy and is evaluated in the loop below, after Clear.
			// descriptionCollection must therefore not be a live view over
			// self.Items.SortDescriptions, or it would be empty by then. Names are compared
			// ignoring case, so descriptions {Name Asc} with defaults {name Desc, Date Asc} give
			// Name Asc, Date Asc.
			var additionalSortDescription =
				defaultColumnNames.Where(
					dc =>
					!descriptionCollection.Any(
						sd => sd.PropertyName.Equals(dc.PropertyName, StringComparison.InvariantCultureIgnoreCase)));

			// Clearing first makes the result replace the previous sort rather than extend it.
			self.Items.SortDescriptions.Clear();

			foreach (var description in descriptionCollection)
			{
				self.Items.SortDescriptions.Add(description);
			}

			// Defaults are appended after the requested descriptions, so they only order rows that
			// tie on those.
			foreach (var description in additionalSortDescription)
			{
				self.Items.SortDescriptions.Add(description);
			}
		}

		/// <summary>
		/// Gets the sort member path from the DataGrid column including Binding.XPath and Binding.Path
		/// </summary>
		/// <param name="column">DataGridColumn</param>
		/// <returns>Sort Member Path</returns>
		public static string GetSortMemberPath(this DataGridColumn column)
		{
			column.IsNotNull();
			var memberPath = column.SortMemberPath;
			// The precedence is an explicit SortMemberPath, then Binding.XPath, then
			// Binding.Path.Path. A column that is not bound, a binding that is not a Binding, or a
			// Binding without a path returns SortMemberPath as it was, null or empty.
			if (string.IsNullOrEmpty(memberPath))
			{
				var boundColumn = column as DataGridBoundColumn;
				if (boundColumn != null)
				{
					var binding = boundColumn.Binding as Binding;
					if (binding != null)
					{
						if (!string.IsNullOrEmpty(binding.XPath))
						{
							memberPath = binding.XPath;
						}
						else if (binding.Path != null)
						{
							memberPath = binding.Path.Path;
						}
					}
				}
			}
			return memberPath;
		}

        /// <summary>
        /// Initializes the cell style of a template column with a particular style key.
        /// </summary>
        /// <param name="column">Template column on which the cell style must be applied.</param>
        /// <param name="grid">DataGrid holding the template column.</param>
        /// <param name="cellStyleKey">Key for the style for the template column.</param>
        /// <exception cref="InvalidOperationException">Style with the given key does not exist or is not of correct type.</exception>
        public static void InitializeColumnCellStyle(this DataGridTemplateColumn column, DataGrid grid, object cellStyleKey)
        {
            column.ArgumentIsNotNull("column");
            grid.ArgumentIsNotNull("grid");
            cellStyleKey.ArgumentIsNotNull("cellStyleKey");

            // The indexer looks only in this grid's own resources and their merged dictionaries,
            // not in ancestors or application resources. A missing key and a value that is not a
            // Style both yield null.
            var style = grid.Resources[cellStyleKey] as Style;
            style.IsNotNull(() =>
                string.Format("Invalid cell style key {0}.Can't be found or should be of type {1}", cellStyleKey, typeof(Style)));
            column.CellStyle = style;
        }

        /// <summary>
        /// Initializes the header style of a template column with a particular header style key.
        /// </summary>
        /// <param name="column">Template column on which the header style must be applied.</param>
        /// <param name="grid">DataGrid holding the template column.</param>
        /// <param name="headerStyleKey">Key for the style used for the column header.</param>
        /// <exception cref="InvalidOperationException">Style with the given key does not exist or is not of correct type.</exception>
        public static void InitializeColumnHeaderStyle(this DataGridTemplateColumn column, DataGrid grid, object headerStyleKey)
        {
            column.ArgumentIsNotNull("column");
            grid.ArgumentIsNotNull("grid");
            headerStyleKey.ArgumentIsNotNull("headerStyleKey");

			// This uses the same lookup rules as the cell style.
			var style = grid.Resources[headerStyleKey] as Style;
            style.IsNotNull(() =>
                string.Format("Invalid header style key {0}.Can't be found or should be of type {1}", headerStyleKey, typeof(Style)));
            column.HeaderStyle = style;
        }
		#endregion
	}
}
