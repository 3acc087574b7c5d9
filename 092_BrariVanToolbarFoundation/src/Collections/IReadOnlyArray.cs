using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Collections
{
    /// <summary>
    /// A read-only sequence with an indexer and a length.
    /// </summary>
    public interface IReadOnlyArray<T> : IEnumerable<T>
    {
        T this[int index] { get; }

        int Length { get; }
    }
}
