using System.Collections.Specialized;
using System.ComponentModel;

namespace BrariVan.Scaffolding.Collections
{
    /// <summary>
    /// Read-only view that also reports changes to its items and its Count.
    /// </summary>
    public interface IReadonlyObservableCollection<out T> : IReadonlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
