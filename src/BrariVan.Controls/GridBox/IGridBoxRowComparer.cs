using System.Collections.Generic;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Compares rows by the sortings in force.
    /// </summary>
    internal interface IGridBoxRowComparer<T> : IComparer<T>
    {
        IEnumerable<GridBoxSortDescription> Sortings { get; }

        bool HasSorting { get; }

        void SetSorting(SortDescriptions sortDescriptions);
    }
}
