/*
 * A covariant read-only sequence that also reports its item count.
 */
using System.Collections.Generic;

namespace BrariVan.Scaffolding.Collections
{
    public interface IReadonlyCollection<out T> : IEnumerable<T>
    {
        int Count { get; }
    }
}
