using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Compares two rows by each sorting in turn; the first sorting that tells them apart decides,
    /// in its direction. Rows equal under every sorting compare as equal.
    /// </summary>
    internal class GridBoxRowComparer<T> : IGridBoxRowComparer<T>
    {
        private GridBoxSortDescription[] _sortings = new GridBoxSortDescription[0];

        public IEnumerable<GridBoxSortDescription> Sortings => _sortings;

        public bool HasSorting => _sortings.Length > 0;

        public void SetSorting(SortDescriptions sortDescriptions)
        {
            Guard.ArgumentIsNotNull(sortDescriptions, nameof(sortDescriptions));
            _sortings = sortDescriptions.ToArray();
        }

        public int Compare(T x, T y)
        {
            foreach (IComparer sorting in _sortings)
            {
                int result = sorting.Compare(x, y);
                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }
    }
}
