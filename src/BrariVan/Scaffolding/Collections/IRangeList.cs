/*
 * A list that also adds bulk append, insertion at an index and removal of a counted span.
 */
using System.Collections.Generic;

namespace BrariVan.Scaffolding.Collections
{
    public interface IRangeList<T> : IList<T>
    {
        void AddRange(IEnumerable<T> items);
        void InsertRange(int startIndex, IEnumerable<T> items);
        void RemoveRange(int startIndex, int count);
    }
}
