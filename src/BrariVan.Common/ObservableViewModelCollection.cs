/*
 * Keeps a collection of view models in step with an ObservableCollection of models, in both
 * directions. The constructor projects each model through viewModelFactory and subscribes to the
 * source's changes. A source change is replayed here with viewModelFactory while _isSourceUpdating
 * is set. A change made here is replayed on the source with modelFactory while this collection is
 * unsubscribed from the source. Both directions share SyncItems, which copies one change
 * notification by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace BrariVan.Common
{
    public class ObservableViewModelCollection<TViewModel, TModel> : ObservableCollection<TViewModel>
    {
        private readonly ObservableCollection<TModel> _source;
        private readonly Func<TModel, TViewModel> _viewModelFactory;
        private readonly Func<TViewModel, TModel> _modelFactory;
        /// <summary>
        /// Set only while a source change is being copied into this collection, so the change
        /// events those copies raise are not written back to the source.
        /// </summary>
        private bool _isSourceUpdating;

        /// <summary>
        /// source and viewModelFactory are checked inside CreateSource because it runs before the
        /// constructor body; modelFactory is checked only after the base collection has been
        /// filled.
        /// </summary>
        public ObservableViewModelCollection(ObservableCollection<TModel> source, Func<TModel, TViewModel> viewModelFactory, Func<TViewModel, TModel> modelFactory)
            : base(CreateSource(source, viewModelFactory))
        {
            Guard.ArgumentIsNotNull(modelFactory, "modelFactory");

            _source = source;
            _viewModelFactory = viewModelFactory;
            _modelFactory = modelFactory;

            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_isSourceUpdating)
            {
                // Unsubscribing first keeps the edit made to the source from coming back through
                // OnSourceCollectionChanged and being applied here a second time.
                _source.CollectionChanged -= OnSourceCollectionChanged;
                SyncItems(_source, e, _modelFactory);
                _source.CollectionChanged += OnSourceCollectionChanged;
            }

            // Listeners are notified only after the source already reflects the change.
            base.OnCollectionChanged(e);
        }

        private static IEnumerable<TViewModel> CreateSource(IEnumerable<TModel> source, Func<TModel, TViewModel> viewModelFactory)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(viewModelFactory, "viewModelFactory");

            // The base constructor enumerates this projection once, so each model gets one view
            // model at construction.
            return source.Select(viewModelFactory);
        }

        /// <summary>
        /// Applies one change notification to targetsToSync and maps new items with mapping;
        /// positions come from the event's indexes, so both collections must be in the same order
        /// before the call.
        /// </summary>
        private static void SyncItems<TTarget, TSource>(ObservableCollection<TTarget> targetsToSync, NotifyCollectionChangedEventArgs e, Func<TSource, TTarget> mapping)
        {
            Guard.ArgumentIsNotNull(targetsToSync, "targetsToSync");
            Guard.ArgumentIsNotNull(e, "e");
            Guard.ArgumentIsNotNull(mapping, "mapping");

            switch (e.Action)
            {
                case (NotifyCollectionChangedAction.Add):
                    for (int index = 0; index < e.NewItems.Count; index++)
                    {
                        var newItem = (TSource)e.NewItems[index];
                        // Items go to consecutive positions: two items with NewStartingIndex 2
                        // land at 2 and 3.
                        targetsToSync.Insert(e.NewStartingIndex + index, mapping(newItem));
                    }

                    break;
                case (NotifyCollectionChangedAction.Move):
                    if (e.OldItems.Count == 1)
                    {
                        targetsToSync.Move(e.OldStartingIndex, e.NewStartingIndex);
                    }
                    else
                    {
                        // For a block move with OldStartingIndex 1, two items and NewStartingIndex
                        // 4, the targets at 1 and 2 are copied, index 1 is removed twice, and the
                        // copies are inserted at 4 and 5.
                        var movingItems = targetsToSync.Skip(e.OldStartingIndex).Take(e.OldItems.Count).ToList();
                        foreach (var unused in e.OldItems)
                        {
                            targetsToSync.RemoveAt(e.OldStartingIndex);
                        }
                        for (int index = 0; index < movingItems.Count; index++)
                        {
                            targetsToSync.Insert(e.NewStartingIndex + index, movingItems[index]);
                        }
                    }

                    break;
                case (NotifyCollectionChangedAction.Remove):
                    foreach (var unused in e.OldItems)
                    {
                        // The same index is removed once per old item, since each removal shifts
                        // the following items down.
                        targetsToSync.RemoveAt(e.OldStartingIndex);
                    }

                    break;
                case (NotifyCollectionChangedAction.Replace):
                    for (int index = 0; index < e.OldItems.Count; index++)
                    {
                        targetsToSync[e.OldStartingIndex] = mapping((TSource)e.NewItems[index]);
                    }

                    break;
                case (NotifyCollectionChangedAction.Reset):
                    // Reset clears the target and refills it only when the event carries NewItems;
                    // moved and removed items never pass through mapping.
                    targetsToSync.Clear();
                    if (e.NewItems != null)
                    {
                        foreach (TSource item in e.NewItems)
                        {
                            targetsToSync.Add(mapping(item));
                        }
                    }

                    break;
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _isSourceUpdating = true;
            SyncItems(this, e, _viewModelFactory);
            _isSourceUpdating = false;
        }
    }
}
