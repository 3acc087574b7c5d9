/*
 * Typed wrapper around WPF's ListCollectionView, so the view can be enumerated as IEnumerable<T>.
 */
namespace BrariVan.Controls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class ListCollectionView<T> : System.Windows.Data.ListCollectionView, ICollectionView<T>
    {
        /// <summary>
        /// Starts as a view over an empty List&lt;T&gt;.
        /// </summary>
        public ListCollectionView()
            : this(Enumerable.Empty<T>().ToList())
        {
        }

        public ListCollectionView(IList list)
            : base(list)
        {
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Uses the view's own enumerator, so the current sorting and filtering also apply to
            // the typed sequence.
            return new EnumeratorWrapper<T>(this.GetEnumerator());
        }
    }
}
