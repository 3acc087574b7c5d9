/*
 * Wraps a DataGridColumn as an IColumn whose equality and hash code are those of the wrapped
 * column. It also works out the next sort direction in one of two modes. Two-state mode alternates
 * between Ascending and Descending, and three-state mode cycles Ascending, Descending, unsorted.
 * The mode comes from the column's own attached value when that is set, otherwise from the owning
 * grid, and otherwise from the column's default.
 */
using System.ComponentModel;
using System.Windows.Controls;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    internal sealed class Column : IColumn
    {
        private readonly DataGridColumn _target;

        public Column(DataGridColumn target)
        {
            Guard.ArgumentIsNotNull(target, nameof(target), null);
            _target = target;
        }

        public string SortMemberPath => this._target.SortMemberPath;

        /// <summary>
        /// The static object.Equals handles null operands before calling the Equals override.
        /// </summary>
        public static bool operator ==(Column left, Column right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Column left, Column right)
        {
            return !Equals(left, right);
        }

        public ListSortDirection? GetNextSortDirection()
        {
            var currentSortDirection = this._target.SortDirection;
            if (this.GetIsTwoStateSortingMode())
            {
                return Column.GetNextTwoStateSortDirection(currentSortDirection);
            }

            return Column.GetNextThreeStateSortDirection(currentSortDirection);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((Column)obj);
        }

        /// <summary>
        /// The hash comes from the wrapped column, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this._target?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// null gives Ascending, Ascending gives Descending, and Descending gives null, which means
        /// unsorted. Any other value falls through to Ascending.
        /// </summary>
        private static ListSortDirection? GetNextThreeStateSortDirection(ListSortDirection? direction)
        {
            if (direction.HasValue)
            {
                switch (direction.GetValueOrDefault())
                {
                    case ListSortDirection.Ascending:
                        return ListSortDirection.Descending;
                    case ListSortDirection.Descending:
                        return null;
                }
            }

            return ListSortDirection.Ascending;
        }

        /// <summary>
        /// Ascending gives Descending. Descending or null gives Ascending.
        /// </summary>
        private static ListSortDirection? GetNextTwoStateSortDirection(ListSortDirection? direction)
        {
            if (direction.HasValue && direction.GetValueOrDefault() == ListSortDirection.Ascending)
            {
                return ListSortDirection.Descending;
            }

            return ListSortDirection.Ascending;
        }

        private bool GetIsTwoStateSortingMode()
        {
            // A value set on the column itself takes precedence over the grid-wide setting.
            if (!this._target.IsDefaultValue(GridBoxColumn.IsTwoStateSortingModeProperty))
            {
                return GridBoxColumn.GetIsTwoStateSortingMode(this._target);
            }

            var grid = GridBoxColumn.GetGridOwner(this._target);
            // Without an owning grid, the column's default attached value is used.
            return grid?.IsTwoStateSortingMode ?? GridBoxColumn.GetIsTwoStateSortingMode(this._target);
        }

        private bool Equals(Column other)
        {
            return Equals(this._target, other._target);
        }
    }
}
