using System.ComponentModel;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Identifies a sorted column and its sort direction.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ColumnKey = {ColumnKey}, Direction = {ListSortDirection}")]
    public struct GridBoxSortIdentifier
    {
        /// <summary>
        /// default(GridBoxSortIdentifier) skips the constructor. ColumnKey is then null and the
        /// direction is Ascending, the enum's zero value.
        /// </summary>
        private readonly string _columnKey;
        private readonly ListSortDirection _listSortDirection;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridBoxSortIdentifier"/> structure.
        /// </summary>
        /// <param name="columnKey">Column key</param>
        /// <param name="listSortDirection">List sort direction</param>
        public GridBoxSortIdentifier(string columnKey, ListSortDirection listSortDirection)
        {
            // The key check runs only here, never for a default instance.
            Guard.ArgumentIsNotEmpty(columnKey, nameof(columnKey));

            // Both fields are readonly, so an identifier never changes after it is built.
            _columnKey = columnKey;
            _listSortDirection = listSortDirection;
        }

        /// <summary>
        /// Gets the column key.
        /// </summary>
        public string ColumnKey => _columnKey;

        /// <summary>
        /// Gets the list sort direction.
        /// </summary>
        public ListSortDirection ListSortDirection => _listSortDirection;
    }
}
