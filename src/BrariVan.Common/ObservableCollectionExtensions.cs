/*
 * Turns an ObservableCollection, or any enumerable that raises CollectionChanged, into an
 * IObservable of ChangeEventArgs records, and also offers a projected mirror collection. ToView
 * first emits an Add record for each item present at subscription, then translates each
 * CollectionChanged event into one record per affected item. Each source item goes through a
 * selector that, with EnableCaching, reuses one target per equal source item from a dictionary
 * shared by the call's subscriptions; a Do step drops cached entries on Remove, Replace and Reset
 * and hands them to an optional remover. ObservableCollectionOneWay subscribes to a source when
 * built, keeps a projected copy in step under a lock, and passes the targets it drops to a cleanup
 * action until Dispose detaches it. ToConcurrent swaps the private backing list of a fresh
 * collection through reflection.
 */
namespace BrariVan.Common
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reflection;

    using BrariVan.Common.Collections;

    #endregion

    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// The returned collection attaches to source's CollectionChanged as soon as it is built,
        /// so source keeps it referenced and it keeps mirroring until Dispose removes the handler;
        /// cleanup, when given, receives each projected item the mirror drops.
        /// </summary>
        public static ObservableCollectionOneWay<TSource, TTarget> GetSynchronizedCollectionOneWay<TSource, TTarget>(
            this ObservableCollection<TSource> source,
            Func<TSource, TTarget> selector,
            Action<TTarget> cleanup = null)
        {
            return new ObservableCollectionOneWay<TSource, TTarget>(source, selector, cleanup);
        }

        /// <summary>
        /// Returns null for null input. Otherwise builds a new ObservableCollection that is not
        /// subscribed to the original's events, and whose backing storage is replaced by a
        /// ConcurrentList built from collection.
        /// </summary>
        public static ObservableCollection<T> ToConcurrent<T>(this ObservableCollection<T> collection)
        {
            if (collection == null)
            {
                return null;
            }

            var newCollection = new ObservableCollection<T>();
            // The lookup depends on Collection<T> having a private instance field named items; if
            // it is absent, fieldInfo is null when it reaches the guard below.
            var fieldInfo = typeof(Collection<T>).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic);

            Guard.IsNotNull(fieldInfo);

            var concurrentList = new ConcurrentList<T>(collection);
            // Setting the field replaces the empty list the constructor created, so the returned
            // collection reads and writes through concurrentList from here on.
            fieldInfo.SetValue(newCollection, concurrentList);

            return newCollection;
        }

        /// <summary>
        /// Converts an ObservableCollection to an IObservable of ChangeEventArgs.
        /// Allows adding/updating/removing Observers on an existing collection.
        /// </summary>
        public static
            IObservable<ChangeEventArgs<T, T>>
            ToView<T>(
                this ObservableCollection<T> collection,
                ViewSettings settings = ViewSettings.DefaultSettings)
        {
            // Identity projection: each record's Item is the source item itself, and with
            // EnableCaching the map simply stores each item against itself.
            return collection.ToView(i => i, settings, null);
        }

        public static
            IObservable<ChangeEventArgs<TSource, TTarget>>
            ToView<TSource, TTarget>(
                this ObservableCollection<TSource> collection,
                Func<TSource, TTarget> selector,
                ViewSettings settings = ViewSettings.DefaultSettings,
                Action<TSource, TTarget> remover = null)
        {
            // Fixes TCollection as ObservableCollection<TSource>, which makes Subscribe pick the
            // wrapper that can also move items.
            return collection.ToView<TSource, TTarget, ObservableCollection<TSource>>(selector, settings, remover);
        }

        /// <summary>
        /// The result is cold: nothing is enumerated and no handler is attached until someone
        /// subscribes. Each subscription enumerates the collection anew and attaches its own
        /// CollectionChanged handler, while all subscriptions from one call share
        /// conditionalSelectorMap. Disposing a subscription detaches its handler.
        /// </summary>
        public static
            IObservable<ChangeEventArgs<TSource, TTarget>>
            ToView<TSource, TTarget, TCollection>(
                this TCollection collection,
                Func<TSource, TTarget> selector,
                ViewSettings settings = ViewSettings.DefaultSettings,
                Action<TSource, TTarget> remover = null)
            where TCollection : IEnumerable<TSource>, INotifyCollectionChanged
        {
            Guard.ArgumentIsNotNull(collection, "collection");
            Guard.ArgumentIsNotNull(selector, "selector");

            // Created once per ToView call; it stays empty unless settings include EnableCaching,
            // in which case it maps each source item, by equality, to the one target produced for
            // it.
            var conditionalSelectorMap = new ConcurrentDictionary<TSource, TTarget>();
            var currentSelector = GetCurrentSelector(settings, selector, conditionalSelectorMap);

            // Select is lazy and ToObservable enumerates only on subscription, so each subscriber
            // gets an Add record for the items present at that moment, with the selector (and so
            // the cache) applied to each, and -1 for both indices, the same value an appended item
            // gets below.
            var initObservable
                = collection
                .Select(i => new ChangeEventArgs<TSource, TTarget>(NotifyCollectionChangedAction.Add, i, currentSelector(i), -1, -1))
                .ToObservable();

            // FromEventPattern attaches the handler per subscription and removes it on dispose;
            // SelectMany flattens each event into the records ToChangeEventArgs yields, computed
            // while the event is being handled.
            var addRemoveObservable
                = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => collection.CollectionChanged += h,
                    h => collection.CollectionChanged -= h)
                .SelectMany(i => ToChangeEventArgs(i.EventArgs, collection, currentSelector, settings));

            // Concat subscribes to the event stream only after the last initial record has been
            // delivered, so event records always follow the initial ones. Do runs UpdateSelecotMap
            // for every record of every subscription, and it runs before the subscriber receives
            // that record, so the remover has already been called when the subscriber sees a
            // Remove.
            return
                (new ObservableChangeEventArgs<TSource, TTarget, TCollection>(
                    collection,
                    initObservable.Concat(addRemoveObservable))).Do(
                               i => UpdateSelecotMap(i, conditionalSelectorMap, remover));
        }

        /// <summary>
        /// Without the EnableCaching bit the raw selector is returned and the map is never written.
        /// With it, AddOrUpdate stores selector(src) for a new key and, for a key already present,
        /// keeps and returns the stored target. For example an item's Add record and its later
        /// Remove record carry the very same target instance, and two equal items in the collection
        /// share one target.
        /// </summary>
        private static Func<TSource, TTarget> GetCurrentSelector<TSource, TTarget>(
            ViewSettings settings,
            Func<TSource, TTarget> selector,
            ConcurrentDictionary<TSource, TTarget> selectorMap)
        {
            if ((settings & ViewSettings.EnableCaching) != ViewSettings.EnableCaching)
            {
                return selector;
            }

            return src => selectorMap.AddOrUpdate(src, selector, (s, target) => target);
        }

        private static void UpdateSelecotMap<TSource, TTarget>(
            ChangeEventArgs<TSource, TTarget> i,
            ConcurrentDictionary<TSource, TTarget> selectorMap,
            Action<TSource, TTarget> remover)
        {
            // Remove drops the cached entry for ItemSource, Replace the one for the replaced
            // source item, and the remover is called only if an entry was actually found.
            if (i.Action == NotifyCollectionChangedAction.Remove || i.Action == NotifyCollectionChangedAction.Replace)
            {
                var keyToRemove = i.Action == NotifyCollectionChangedAction.Replace ? i.ReplacedItemSource : i.ItemSource;
                TTarget itemToRemove;
                // When caching is off the map is empty, TryRemove fails and the remover is never
                // called.
                if (selectorMap.TryRemove(keyToRemove, out itemToRemove))
                {
                    if (remover != null)
                    {
                        remover(keyToRemove, itemToRemove);
                    }
                }

                return;
            }

            // Add and Move leave the map unchanged; only Reset continues past this point.
            if (i.Action != NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            // The finally clears the map even if the remover throws partway through, so no entry
            // outlives a reset; with no remover the map is simply cleared.
            try
            {
                if (remover != null)
                {
                    // Enumerating a ConcurrentDictionary while other threads change it does not
                    // throw, though the pairs seen need not form one snapshot.
                    foreach (var item in selectorMap)
                    {
                        remover(item.Key, item.Value);
                    }

                    return;
                }
            }
            finally
            {
                selectorMap.Clear();
            }
        }

        /// <summary>
        /// An iterator: nothing here, including the converter, runs until SelectMany enumerates it
        /// for the event being handled. An action outside the five cases yields no record.
        /// </summary>
        private static
            IEnumerable<ChangeEventArgs<TSource, TTarget>>
            ToChangeEventArgs<TSource, TTarget, TCollection>(
                this NotifyCollectionChangedEventArgs e,
                TCollection collection,
                Func<TSource, TTarget> converter,
                ViewSettings settings)
            where TCollection : IEnumerable<TSource>, INotifyCollectionChanged
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Every added item gets the event's indices. NewStartingIndex becomes -1 when
                    // it equals the last position, marking an append: adding to a list of two puts
                    // the item at index 2, Count() is 3, 2 == 3 - 1, so -1 is sent; an insert at 0
                    // keeps 0.
                    foreach (TSource addedItem in e.NewItems)
                    {
                        yield return
                            new ChangeEventArgs<TSource, TTarget>(
                                e.Action,
                                addedItem,
                                converter(addedItem),
                                e.OldStartingIndex,
                                e.NewStartingIndex == collection.Count() - 1 ? -1 : e.NewStartingIndex);
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // A move reports the moved items from NewItems with the event's old and new
                    // positions.
                    foreach (TSource movingItem in e.NewItems)
                    {
                        yield return
                            new ChangeEventArgs<TSource, TTarget>(
                                e.Action,
                                movingItem,
                                converter(movingItem),
                                e.OldStartingIndex,
                                e.NewStartingIndex);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // With caching on, converter returns the target stored when the item was
                    // added, so the subscriber receives the instance it got before; without
                    // caching the selector builds a fresh one.
                    foreach (TSource removedItem in e.OldItems)
                    {
                        yield return
                            new ChangeEventArgs<TSource, TTarget>(
                                e.Action,
                                removedItem,
                                converter(removedItem),
                                e.OldStartingIndex,
                                e.NewStartingIndex);
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Old and new items are paired by position, so both lists must have the same
                    // length.
                    Guard.IsTrue(e.NewItems.Count == e.OldItems.Count);

                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // The old item is converted first; with caching this looks up its stored
                        // target, which UpdateSelecotMap then removes by ReplacedItemSource.
                        var itemOld = converter((TSource)e.OldItems[i]);
                        var newItemSrc = (TSource)e.NewItems[i];
                        var newItemTarget = converter(newItemSrc);
                        yield return
                            new ChangeEventArgs<TSource, TTarget>(
                                e.Action,
                                newItemSrc,
                                newItemTarget,
                                e.OldStartingIndex,
                                e.NewStartingIndex,
                                itemOld)
                            {
                                ReplacedItemSource = (TSource)e.OldItems[i]
                            };
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no items: every subscriber receives the same shared ResetEvent
                    // instance.
                    yield return ChangeEventArgs<TSource, TTarget>.ResetEvent;
                    break;
            }
        }

        #region Nested Types

        /// <summary>
        /// One record per affected item. Item is the projected target and ItemSource the source
        /// item, kept internal for map updates; ReplacedItem and ReplacedItemSource are set only
        /// for Replace.
        /// </summary>
        public class ChangeEventArgs<TSource, TTarget> : EventArgs
        {
            /// <summary>
            /// Built through the private constructor, which skips the null checks, so its Item,
            /// ItemSource and indices stay at their defaults.
            /// </summary>
            public static readonly ChangeEventArgs<TSource, TTarget> ResetEvent = new ChangeEventArgs<TSource, TTarget>
                                                                                      {
                                                                                          Action =
                                                                                              NotifyCollectionChangedAction
                                                                                              .Reset
                                                                                      };

            public ChangeEventArgs(
                NotifyCollectionChangedAction action,
                TSource itemSource,
                TTarget item,
                int oldStartingIndex,
                int newStartingIndex,
                TTarget replacedItem = default)
            {
                Guard.ArgumentIsNotNull(itemSource, "itemSource");
                Guard.ArgumentIsNotNull(item, "item");

                Action = action;
                ItemSource = itemSource;
                Item = item;
                ReplacedItem = replacedItem;
                OldStartingIndex = oldStartingIndex;
                NewStartingIndex = newStartingIndex;
            }

            private ChangeEventArgs()
            {
            }

            public NotifyCollectionChangedAction Action
            {
                get;
                private set;
            }

            public TTarget Item
            {
                get;
                private set;
            }

            public TTarget ReplacedItem
            {
                get;
                private set;
            }

            public int OldStartingIndex
            {
                get;
                private set;
            }

            public int NewStartingIndex
            {
                get;
                private set;
            }

            internal TSource ItemSource
            {
                get;
                private set;
            }

            /// <summary>
            /// Internal and settable so ToChangeEventArgs can fill it in after construction with an
            /// object initializer; UpdateSelecotMap uses it as the cache key on Replace.
            /// </summary>
            internal TSource ReplacedItemSource
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Holds the combined observable and, on each Subscribe, chooses a disposable wrapper that
        /// also exposes list operations on the source.
        /// </summary>
        private class ObservableChangeEventArgs<TSource, TTarget, TCollection> : IObservable<ChangeEventArgs<TSource, TTarget>>
            where TCollection : IEnumerable<TSource>, INotifyCollectionChanged
        {
            private readonly TCollection _sourceCollection;
            private readonly IObservable<ChangeEventArgs<TSource, TTarget>> _observable;

            public ObservableChangeEventArgs(TCollection sourceCollection, IObservable<ChangeEventArgs<TSource, TTarget>> observable)
            {
                Guard.ArgumentIsNotNull(sourceCollection, "sourceCollection");
                Guard.ArgumentIsNotNull(observable, "observable");
                _sourceCollection = sourceCollection;
                _observable = observable;
            }

            public IDisposable Subscribe(IObserver<ChangeEventArgs<TSource, TTarget>> observer)
            {
                // The checks run from most to least specific; an ObservableCollection is also an
                // IList and would otherwise get the wrapper that cannot move items.
                if (_sourceCollection is ObservableCollection<TSource>)
                {
                    return
                        new SubscriptionWithObservableCollection<TSource>(
                            _sourceCollection as ObservableCollection<TSource>,
                            _observable.Subscribe(observer));
                }

                if (_sourceCollection is IList<TSource>)
                {
                    return new SubscriptionWithList<TSource, IList<TSource>>(
                        _sourceCollection as IList<TSource>,
                        _observable.Subscribe(observer));
                }

                return new Subscription<TSource, TCollection>(
                    _sourceCollection,
                    _observable.Subscribe(observer));
            }
        }

        /// <summary>
        /// List-style access to the source behind a subscription; disposing it ends the
        /// subscription it wraps.
        /// </summary>
        private interface ISubscription<TSource> : IDisposable
        {
            int GetCount();

            void InsertItem(int index, TSource item);

            void ChangeItem(int index, TSource item);

            void RemoveAt(int index);

            void Remove(TSource item);

            void MoveItem(int index, int newIndex);

            int IndexOf(TSource item);

            TSource GetItem(int index);
        }

        /// <summary>
        /// Fallback for sources that are only enumerable: count and item lookup walk the sequence,
        /// IndexOf gives -1 and the editing members have empty bodies.
        /// </summary>
        private class Subscription<TSource, TCollection> : ISubscription<TSource>
            where TCollection : IEnumerable<TSource>
        {
            public Subscription(TCollection sourceCollection, IDisposable disposable)
            {
                Guard.ArgumentIsNotNull(sourceCollection, "sourceCollection");
                Guard.ArgumentIsNotNull(disposable, "disposable");
                SourceCollection = sourceCollection;
                Disposable = disposable;
            }

            private TCollection SourceCollection { get; set; }

            private IDisposable Disposable { get; set; }

            public void Dispose()
            {
                Disposable.Dispose();
            }

            public int GetCount()
            {
                // Count() enumerates the whole sequence unless the source implements
                // ICollection<T>.
                return SourceCollection.Count();
            }

            public void InsertItem(
                int index,
                TSource item)
            {
            }

            public void ChangeItem(
                int index,
                TSource item)
            {
            }

            public void RemoveAt(
                int index)
            {
            }

            public void Remove(
                TSource item)
            {
            }

            public void MoveItem(
                int index,
                int newIndex)
            {
            }

            public int IndexOf(
                TSource item)
            {
                return -1;
            }

            public TSource GetItem(
                int index)
            {
                // Skip then First walks from the start, so lookup cost grows with index, and First
                // throws InvalidOperationException when index is at or past the end.
                return SourceCollection.Skip(index).First();
            }
        }

        /// <summary>
        /// Forwards each member to IList&lt;TSource&gt;. MoveItem's body is empty; IList&lt;T&gt;
        /// itself has no move operation.
        /// </summary>
        private class SubscriptionWithList<TSource, TCollection> : ISubscription<TSource>
            where TCollection : IList<TSource>
        {
            private readonly IDisposable _disposable;
            private readonly TCollection _list;

            public SubscriptionWithList(TCollection sourceCollection, IDisposable disposable)
            {
                Guard.ArgumentIsNotNull(sourceCollection, "sourceCollection");
                Guard.ArgumentIsNotNull(disposable, "disposable");
                this._list = sourceCollection;
                this._disposable = disposable;
            }

            public void Dispose()
            {
                _disposable.Dispose();
            }

            public int GetCount()
            {
                TCollection iList = _list;
                return iList.Count;
            }

            public void InsertItem(
                int index,
                TSource item)
            {
                IList<TSource> iList = this._list;
                iList.Insert(index, item);
            }

            public void ChangeItem(
                int index,
                TSource item)
            {
                TCollection iList = _list;
                iList[index] = item;
            }

            public void RemoveAt(
                int index)
            {
                TCollection iList = _list;
                iList.RemoveAt(index);
            }

            public void Remove(
                TSource item)
            {
                IList<TSource> iList = _list;
                iList.Remove(item);
            }

            public void MoveItem(
                int index,
                int newIndex)
            {
            }

            public int IndexOf(
                TSource item)
            {
                TCollection iList = _list;
                return iList.IndexOf(item);
            }

            public TSource GetItem(
                int index)
            {
                TCollection iList = _list;
                return iList[index];
            }
        }

        /// <summary>
        /// Forwards every member to the ObservableCollection, so edits made through it raise
        /// CollectionChanged and reach the subscribed observer as ordinary records.
        /// </summary>
        private class SubscriptionWithObservableCollection<TSource> : ISubscription<TSource>
        {
            private readonly IDisposable _disposable;
            private readonly ObservableCollection<TSource> _list;

            public SubscriptionWithObservableCollection(
                ObservableCollection<TSource> sourceCollection,
                IDisposable disposable)
            {
                Guard.ArgumentIsNotNull(sourceCollection, "sourceCollection");
                Guard.ArgumentIsNotNull(disposable, "disposable");
                this._list = sourceCollection;
                this._disposable = disposable;
            }

            public void Dispose()
            {
                _disposable.Dispose();
            }

            public int GetCount()
            {
                return _list.Count;
            }

            public void InsertItem(
                int index,
                TSource item)
            {
                _list.Insert(index, item);
            }

            public void ChangeItem(
                int index,
                TSource item)
            {
                _list[index] = item;
            }

            public void RemoveAt(
                int index)
            {
                _list.RemoveAt(index);
            }

            public void Remove(
                TSource item)
            {
                _list.Remove(item);
            }

            public void MoveItem(
                int index,
                int newIndex)
            {
                // Move raises a Move event, which ToChangeEventArgs reports with both indices.
                _list.Move(index, newIndex);
            }

            public int IndexOf(
                TSource item)
            {
                return _list.IndexOf(item);
            }

            public TSource GetItem(
                int index)
            {
                return _list[index];
            }
        }

        /// <summary>
        /// Tested as a bit: EnableCaching turns the selector cache on, and DefaultSettings, being
        /// zero, leaves it off.
        /// </summary>
        [Flags]
        public enum ViewSettings
        {
            DefaultSettings = 0,

            EnableCaching = 2
        }

        /// <summary>
        /// Holds selector(item) at each position of the source. Its positions follow the source's
        /// event indices, so they stay aligned only while nothing edits this collection directly.
        /// </summary>
        public class ObservableCollectionOneWay<TSource, TTarget> : ObservableCollection<TTarget>, IDisposable
        {
            private readonly Func<TSource, TTarget> _selector;

            private readonly Action<TTarget> _cleanup;

            private readonly ObservableCollection<TSource> _source;

            /// <summary>
            /// Guards ProcessUpdate, RemoveItem, ClearItems and Dispose; Monitor locks are
            /// re-entrant, so RemoveItem and ClearItems can lock again when ProcessUpdate calls
            /// them on the same thread.
            /// </summary>
            private readonly object _syncRoot;

            internal ObservableCollectionOneWay(ObservableCollection<TSource> sourceCollecton, Func<TSource, TTarget> selector, Action<TTarget> cleanup = null)
            {
                Guard.IsNotNull(sourceCollecton);
                Guard.IsNotNull(selector);

                this._syncRoot = new object();
                _selector = selector;
                this._cleanup = cleanup;
                _source = sourceCollecton;
                _source.CollectionChanged += this.Source_OnCollectionChanged;

                foreach (var item in sourceCollecton)
                {
                    // base.Add goes through InsertItem, which is not overridden, so filling
                    // involves no cleanup or lock.
                    base.Add(this._selector(item));
                }
            }

            /// <summary>
            /// Detaches first so no later source event reaches ProcessUpdate, then passes every
            /// current item to cleanup; the items themselves stay in the collection.
            /// </summary>
            public virtual void Dispose()
            {
                this._source.CollectionChanged -= this.Source_OnCollectionChanged;

                lock (this._syncRoot)
                {
                    foreach (var item in this)
                    {
                        this._cleanup?.Invoke(item);
                    }
                }
            }

            protected override void SetItem(int index, TTarget item)
            {
                // The outgoing target goes to cleanup before it is overwritten. This override
                // takes no lock itself, but ProcessUpdate holds the lock when it calls it.
                this._cleanup?.Invoke(this[index]);
                base.SetItem(index, item);
            }

            private void Source_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                this.ProcessUpdate(e);
            }

            /// <summary>
            /// Cleanup runs on the target before it leaves, whether the removal came from the
            /// source or from a direct call.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                lock (this._syncRoot)
                {
                    this._cleanup?.Invoke(this[index]);
                    base.RemoveItem(index);
                }
            }

            /// <summary>
            /// Clear ends up here, so a source Reset passes every current target to cleanup before
            /// the rebuild.
            /// </summary>
            protected override void ClearItems()
            {
                lock (this._syncRoot)
                {
                    foreach (var item in this)
                    {
                        this._cleanup?.Invoke(item);
                    }

                    base.ClearItems();
                }
            }

            /// <summary>
            /// Applies one source event at the matching index. Add and Replace project only the
            /// first new item, matching ObservableCollection&lt;T&gt;, which raises one item per
            /// Add, Remove, Replace or Move; Remove and Move use the event's indices alone. For
            /// example removing source index 3 cleans up and removes mirror index 3.
            /// </summary>
            private void ProcessUpdate(NotifyCollectionChangedEventArgs e)
            {
                lock (this._syncRoot)
                {
                    TTarget item;
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            item = e.NewItems.Cast<TSource>().Select(this._selector).First();
                            // InsertItem raises this collection's own Add event at the index the
                            // source reported.
                            this.InsertItem(e.NewStartingIndex, item);
                            break;

                        case NotifyCollectionChangedAction.Remove:
                            this.RemoveItem(e.OldStartingIndex);
                            break;

                        case NotifyCollectionChangedAction.Move:
                            this.MoveItem(e.OldStartingIndex, e.NewStartingIndex);
                            break;

                        case NotifyCollectionChangedAction.Replace:
                            item = e.NewItems.Cast<TSource>().Select(this._selector).First();
                            this.SetItem(e.NewStartingIndex, item);
                            break;

                        case NotifyCollectionChangedAction.Reset:
                            // Clear hands the old targets to cleanup, then every source item is
                            // projected again, so all targets are rebuilt by the selector rather
                            // than reused.
                            this.Clear();
                            foreach (var thing in this._source)
                            {
                                this.Add(this._selector(thing));
                            }

                            break;
                    }
                }
            }
        }

        #endregion
    }
}
