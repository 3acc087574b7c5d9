/*
 * A read-only indexer that looks up a value by key, with no setter.
 */
namespace BrariVan.Scaffolding.Collections
{
    public interface IReadonlyPropertyIndexer<in TKey, out TValue>
    {
        TValue this[TKey key] { get; }
    }
}
