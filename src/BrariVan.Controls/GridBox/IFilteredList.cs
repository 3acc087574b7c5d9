using System.Collections.Generic;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Holds the source items and the filtered view of them, and maps the indexes of changes on
    /// either side to the other. Enumerating gives the items that pass the filter.
    /// </summary>
    internal interface IFilteredList<T> : IEnumerable<T>
    {
        void SetFilter(IFilterMatcher<T> filter);
        int InsertSource(int sourceIndex, T newValue);
        int RemoveSource(int sourceIndex);
        int ReplaceSource(int oldSourceIndex, int newSourceIndex, T newValue, out int oldFilteredIndex);
        void ResetSource(IEnumerable<T> items);
        int InsertDestination(int destinationIndex, T newValue, out bool filtered);
        int RemoveDestination(int destinationIndex);
        int ReplaceDestination(int oldDestinationIndex, int newDestinationIndex, T newValue, out int oldSourcePosition, out bool filtered);
    }
}
