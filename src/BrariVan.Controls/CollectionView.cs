/*
 * Gives the WPF CollectionView a typed face by adapting its untyped enumerator to IEnumerator<T>
 * through EnumeratorWrapper, so the view can be enumerated as IEnumerable<T>.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace BrariVan.Controls
{
    public class CollectionView<T> : CollectionView, ICollectionView<T>
    {
        #region Constructors

        public CollectionView()
            : this(Enumerable.Empty<T>())
        {
        }

        public CollectionView(IEnumerable<T> collection)
            : base(collection)
        {
        }

        #endregion

        #region Interface Methods

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new EnumeratorWrapper<T>(this.GetEnumerator());
        }

        #endregion
    }
}
