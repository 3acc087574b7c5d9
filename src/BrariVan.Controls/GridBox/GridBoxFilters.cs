using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// The filter of a column, under the column's key.
    /// </summary>
    public sealed class GridBoxFilterDescription
    {
        public GridBoxFilterDescription(string columnKey, IFilter filter)
        {
            Guard.ArgumentIsNotNull(filter, nameof(filter));
            ColumnKey = columnKey;
            Filter = filter;
        }

        public string ColumnKey { get; }

        public IFilter Filter { get; }
    }

    /// <summary>
    /// Immutable set of the column filters in force; a row is shown when it passes all of them.
    /// </summary>
    public sealed class GridBoxFilters : IEnumerable<GridBoxFilterDescription>
    {
        public static readonly GridBoxFilters Empty = new GridBoxFilters(Enumerable.Empty<GridBoxFilterDescription>());

        private readonly GridBoxFilterDescription[] _filters;

        public GridBoxFilters(IEnumerable<GridBoxFilterDescription> filters)
        {
            Guard.ArgumentIsNotNull(filters, nameof(filters));
            _filters = filters.ToArray();
        }

        public IEnumerator<GridBoxFilterDescription> GetEnumerator()
        {
            return ((IEnumerable<GridBoxFilterDescription>)_filters).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
