/*
 * Filters a BulkObservableCollection in place: items are hidden by setting IsVisible, not removed,
 * and IsEmpty reports whether none stay visible. A search term plus a text selector per item
 * decides visibility. Filtering runs on construction with items and on each UpdateSearchTerm. The
 * collection does not watch CollectionView, so code that changes its contents must call
 * RefreshFilter itself.
 */
using System;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public class SearchableCollection<T> : NotifyPropertyChanged
        where T : class, IVisibleItem
    {
        private readonly Func<T, string> _getFilterField;
        private bool _isEmpty;

        /// <summary>
        /// An empty term makes Filter accept every item.
        /// </summary>
        private string _searchTerm = "";

        /// <summary>
        /// No items yet, so no filter runs and IsEmpty stays false until RefreshFilter is called.
        /// </summary>
        public SearchableCollection(Func<T, string> getFilterField)
        {
            _getFilterField = getFilterField;
            CollectionView = new BulkObservableCollection<T>();
        }

        public SearchableCollection(Func<T, string> getFilterField, string searchTerm, T[] sourceCollection)
        {
            _getFilterField = getFilterField;
            _searchTerm = searchTerm;
            CollectionView = new BulkObservableCollection<T>(sourceCollection);
            RefreshFilter();
        }

        public void UpdateSearchTerm(string searchTerm)
        {
            _searchTerm = searchTerm;
            RefreshFilter();
        }

        public BulkObservableCollection<T> CollectionView { get; }

        public bool IsEmpty
        {
            get => _isEmpty;
            private set
            {
                // Only a real change raises PropertyChanged, so repeated refreshes with the same
                // result stay silent.
                if (value == _isEmpty)
                {
                    return;
                }

                _isEmpty = value;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        /// <summary>
        /// Update filter logic and IsEmpty flag, if there is no visible item
        /// </summary>
        public void RefreshFilter()
        {
            // Starts true, so an empty collection, or one where nothing matches, sets IsEmpty to
            // true. Every item is visited, because each one's IsVisible must be reset.
            var collectionViewIsEmpty = true;
            foreach (var item in CollectionView)
            {
                item.IsVisible = Filter(item);
                if (item.IsVisible)
                {
                    collectionViewIsEmpty = false;
                }
            }

            IsEmpty = collectionViewIsEmpty;
        }

        private bool Filter(T item)
        {
            // A null or empty term matches all. Otherwise StringHelper.Contains gets the selected
            // field and the term with invariant-culture, case-insensitive comparison.
            return string.IsNullOrEmpty(_searchTerm) || StringHelper.Contains(_getFilterField(item), _searchTerm, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
