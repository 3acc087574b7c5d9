using System.ComponentModel;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// How a grid box column sorts: its key and its sort description.
    /// </summary>
    public interface IGridBoxSortDescription
    {
        string ColumnKey { get; }

        SortDescription SortDescription { get; }
    }
}
