using System.Collections.Generic;
using System.ComponentModel;

namespace BrariVan.Controls
{
    /// <summary>
    /// A collection view whose items are all of type T, so it can be enumerated as such.
    /// </summary>
    public interface ICollectionView<out T> : ICollectionView, IEnumerable<T>
    {
    }
}
