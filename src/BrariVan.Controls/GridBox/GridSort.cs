/*
 * Keeps two layers of sort state for each column, default directions and directions the user set,
 * along with the order in which user sorts were set. The real sort is the user direction if there
 * is one. It is none if the user set the column to no sort, and otherwise it is the default. The
 * visual sort reports user directions only. Each SetSortDirection call stamps the column with an
 * increasing counter so multi-column sorts can be ordered. Reset drops all user state and the
 * counter but keeps the defaults.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
	internal sealed class GridSort
	{
		/// <summary>
		/// The stored SortDescriptions are built from SortMemberPath when they are set. Queries
		/// rebuild the description from the column's current path and use only the stored
		/// direction.
		/// </summary>
		private readonly Dictionary<IColumn, SortDescription> _defaultSortDescriptions = new Dictionary<IColumn, SortDescription>();
		private readonly Dictionary<IColumn, SortDescription> _sortDescriptions = new Dictionary<IColumn, SortDescription>();
		/// <summary>
		/// Columns whose user sort was explicitly set, either to a direction or to none. Such a
		/// column no longer falls back to its default until Reset is called.
		/// </summary>
		private readonly HashSet<IColumn> _overridedDefaultSortDescriptions = new HashSet<IColumn>();
		/// <summary>
		/// Holds the latest stamp for each column. Setting a column again moves it after every
		/// other column.
		/// </summary>
		private readonly Dictionary<IColumn, int> _sortOrder = new Dictionary<IColumn, int>();

		/// <summary>
		/// The next stamp to hand out. It goes back to 0 on Reset.
		/// </summary>
		private int _currentOrder;

		public void SetDefaultSortDirection(IColumn column, ListSortDirection? direction)
		{
			SetDirection(_defaultSortDescriptions, column, direction);
		}

		/// <summary>
		/// A null direction still marks the column as overridden and stamps it. For example, after
		/// A ascending (stamp 0), B descending (1) and A null, A has stamp 2 and no real sort, even
		/// if A has a default.
		/// </summary>
		public void SetSortDirection(IColumn column, ListSortDirection? direction)
		{
			SetDirection(_sortDescriptions, column, direction);

			_overridedDefaultSortDescriptions.Add(column);

			_sortOrder[column] = _currentOrder++;
		}

		/// <summary>
		/// For example, a column with an ascending default and no user call returns true and
		/// ascending. After SetSortDirection(column, null) it returns false.
		/// </summary>
		public bool TryGetRealSortDescription(IColumn column, out SortDescription description)
		{
			Guard.ArgumentIsNotNull(column, "column");

			ListSortDirection direction;
			if (TryGetRealSortDirection(column, out direction))
			{
				description = new SortDescription(column.SortMemberPath, direction);
				return true;
			}

			description = new SortDescription();
			return false;
		}

		public bool TryGetVisualSortDescription(IColumn column, out SortDescription description)
		{
			Guard.ArgumentIsNotNull(column, "column");

			ListSortDirection direction;
			if (TryGetVisualSortDirection(column, out direction))
			{
				description = new SortDescription(column.SortMemberPath, direction);
				return true;
			}

			description = new SortDescription();
			return false;
		}

		public void Reset()
		{
			_overridedDefaultSortDescriptions.Clear();
			_sortDescriptions.Clear();
			_sortOrder.Clear();
			_currentOrder = 0;
		}

		/// <summary>
		/// Stays true after the user sets the sort to none, and becomes false only after Reset.
		/// </summary>
		public bool DefaultSortWasOverrided(IColumn column)
		{
			Guard.ArgumentIsNotNull(column, "column");

			return _overridedDefaultSortDescriptions.Contains(column);
		}

		/// <summary>
		/// Returns -1 for a column never set since the last Reset.
		/// </summary>
		public int GetSortOrder(IColumn column)
		{
			Guard.ArgumentIsNotNull(column, "column");

			int v;
			if (_sortOrder.TryGetValue(column, out v))
			{
				return v;
			}
			return -1;
		}

		private static void SetDirection(IDictionary<IColumn, SortDescription> dictionary, IColumn column, ListSortDirection? direction)
		{
			Guard.ArgumentIsNotNull(column, "column");

			// A null direction removes the entry rather than storing a placeholder, so a lookup
			// then fails.
			if (direction == null)
			{
				dictionary.Remove(column);
				return;
			}
			// Overwrites any existing entry for the column.
			dictionary[column] = new SortDescription(column.SortMemberPath, direction.Value);
		}

		private static bool TryGetDirection(IDictionary<IColumn, SortDescription> dictionary, IColumn column, out ListSortDirection direction)
		{
			Guard.ArgumentIsNotNull(dictionary, "dictionary");
			Guard.ArgumentIsNotNull(column, "column");

			SortDescription sd;

			if (dictionary.TryGetValue(column, out sd))
			{
				direction = sd.Direction;
				return true;
			}

			direction = default(ListSortDirection);
			return false;
		}

		private bool TryGetRealSortDirection(IColumn column, out ListSortDirection direction)
		{
			if (TryGetDirection(_sortDescriptions, column, out direction))
			{
				return true;
			}

			// True when the user explicitly cleared the sort, which shadows the default.
			if (_overridedDefaultSortDescriptions.Contains(column))
			{
				direction = default(ListSortDirection);
				return false;
			}

			return TryGetDefaultSortDirection(column, out direction);
		}

		/// <summary>
		/// Ignores defaults and overrides, so a column sorted only by its default reports no visual
		/// sort.
		/// </summary>
		private bool TryGetVisualSortDirection(IColumn column, out ListSortDirection direction)
		{
			if (TryGetDirection(_sortDescriptions, column, out direction))
			{
				return true;
			}

			direction = default(ListSortDirection);
			return false;
		}

		private bool TryGetDefaultSortDirection(IColumn column, out ListSortDirection direction)
		{
			return TryGetDirection(_defaultSortDescriptions, column, out direction);
		}
	}
}
