using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Collections
{
    /// <summary>
    /// A read-only sequence with an indexer and a Length, as ReadOnlyArray offers it.
    /// </summary>
    public interface IReadOnlyArray<out T> : IEnumerable<T>
    {
        T this[int index] { get; }

        int Length { get; }
    }
}
