namespace BrariVan.Controls.GridBox
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Windows.Threading;
    using BrariVan.Common;

    internal static class AbstractListExtensions
    {
        public static IAbstractList<T> ToAbstractList<T>(this IList<T> list, Dispatcher dispatcher)
        {
            return new ListAbstractListAdapter<T>(list, dispatcher);
        }

        public static IAbstractList<T> ToAbstractList<T>(this BindingList<T> list, Dispatcher dispatcher)
        {
            return new BindingListAbstractListAdapter<T>(list, dispatcher);
        }

        public static IAbstractList<T> ToAbstractList<T>(this ObservableCollection<T> collection, Dispatcher dispatcher)
        {
            return new ObservableCollectionAbstractListAdapter<T>(collection, dispatcher);
        }

        public static IAbstractList<T> ToAbstractList<T>(this IList<T> list, INotifyCollectionChanged notifyCollectionChanged, Dispatcher dispatcher)
        {
            return new ObservableCollectionAbstractListAdapter<T>(list, notifyCollectionChanged, dispatcher);
        }

        /// <summary>
        /// The cast throws InvalidCastException when T differs from the item type found on the
        /// source.
        /// </summary>
        public static IAbstractList<T> ToAbstractList<T>(Dispatcher dispatcher, object itemsSource)
        {
            return (IAbstractList<T>)ToAbstractList(dispatcher, itemsSource, out _);
        }

        /// <summary>
        /// The item type comes from the source's IEnumerable&lt;T&gt; interfaces, not from its
        /// actual elements.
        /// </summary>
        public static object ToAbstractList(Dispatcher dispatcher, object itemsSource, out Type itemType)
        {
            Guard.ArgumentIsNotNull(itemsSource, nameof(itemsSource));

            var itemsSourceType = itemsSource.GetType();
            itemType = ExtractItemType(itemsSourceType);

            return CreateSourceAdapter(dispatcher, itemsSource, itemsSourceType, itemType);
        }

        /// <summary>
        ///     This method is purely extensible method, so that any type of external
        ///     types can use sorting functionality.
        /// </summary>
        public static IDisposable CreateSorting<T>(this IAbstractList<T> source, IAbstractList<T> destination, IObservable<SortDescriptions> sorting)
        {
            return new SortingEngine<T>(source, destination, sorting);
        }

        /// <summary>
        ///     This method handles all legacy ItemsSource types and create filtered and
        ///     sorted IList or ICollectionList, which can be directly injected into the
        ///     grid box without the knowledge of view type user uses
        /// </summary>
        public static object CreateFilteredSortedItemsSource(
            Dispatcher uiDispatcher,
            object itemsSource,
            IObservable<SortDescriptions> sorting,
            IObservable<GridBoxFilters> filters)
        {
            // All four arguments are required.
            Guard.ArgumentIsNotNull(uiDispatcher, nameof(uiDispatcher));
            Guard.ArgumentIsNotNull(itemsSource, nameof(itemsSource));
            Guard.ArgumentIsNotNull(sorting, nameof(sorting));
            Guard.ArgumentIsNotNull(filters, nameof(filters));

            //Handle filtering
            var abstractList = ToAbstractList(uiDispatcher, itemsSource, out Type itemType);

            //Wrap it in BindingList, because its the least intrusive type
            //and gridbox can work rapidly with it.
            var result = Activator.CreateInstance(
                typeof(GridBoxBindingList<>).MakeGenericType(itemType),
                abstractList,
                sorting,
                filters,
                uiDispatcher);

            // The returned list implements IDisposable; disposing it disposes both the filtering
            // and the sorting engine.
            return result;
        }

        private static object CreateSourceAdapter(Dispatcher dispatcher, object itemsSource, Type itemsSourceType, Type itemType)
        {
            // BindingList must be tested first: it also implements IList<T> but not
            // INotifyCollectionChanged, so it would otherwise get the plain list adapter and lose
            // its change notifications.
            if (typeof(BindingList<>).MakeGenericType(itemType).IsAssignableFrom(itemsSourceType))
            {
                return Activator.CreateInstance(
                    typeof(BindingListAbstractListAdapter<>).MakeGenericType(itemType),
                    itemsSource,
                    dispatcher);
            }

            var interfaces = itemsSourceType.GetInterfaces();

            if (interfaces.Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)))
            {
                // The same object is passed both as the list and as the change notifier.
                if (interfaces.Any(i => i == typeof(INotifyCollectionChanged)))
                {
                    return Activator.CreateInstance(
                        typeof(ObservableCollectionAbstractListAdapter<>).MakeGenericType(itemType),
                        itemsSource,
                        itemsSource,
                        dispatcher);
                }
                else
                {
                    return Activator.CreateInstance(
                        typeof(ListAbstractListAdapter<>).MakeGenericType(itemType),
                        itemsSource,
                        dispatcher);
                }
            }

            // Sequences that are IEnumerable<T> but not IList<T>, such as HashSet<T>, end up here.
            throw new NotSupportedException($"The adapter for this type of collection is not supported.");
        }

        private static Type ExtractItemType(Type itemsSourceType)
        {
            // Collects T from every IEnumerable<T> and keeps the most derived one. A type
            // implementing IEnumerable<object> and IEnumerable<string> yields string.
            // IEnumerable<int> together with IEnumerable<string> yields null. If there is no such
            // interface, DefaultIfEmpty yields a single null. Aggregate over one element returns
            // that element unchanged.
            var itemType = itemsSourceType.GetInterfaces()
                .Where(interf => interf.IsGenericType)
                .Where(interf => interf.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(interf => new { genericTypeDefinition = interf, genericArguments = interf.GetGenericArguments() })
                .Where(a => a.genericArguments.Length == 1)
                .Select(a => a.genericArguments[0])
                .Distinct()
                .DefaultIfEmpty()
                .Aggregate(TypeSeed);

            if (itemType == null)
            {
                throw new NotSupportedException("The generic collection should implement IEnumerable<T>. If it implemented more then one IEnumerable<T> interfaces, it should be used with compatible type T for each implementation.");
            }

            return itemType;
        }

        /// <summary>
        /// Returns the more derived of two related types; a null input stays null, so one unrelated
        /// pair makes the whole result null.
        /// </summary>
        private static Type TypeSeed(Type currentType, Type nextType)
        {
            if (currentType == null || nextType == null)
            {
                return null;
            }
            else if (currentType.IsAssignableFrom(nextType))
            {
                return nextType;
            }
            else if (nextType.IsAssignableFrom(currentType))
            {
                return currentType;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A BindingList kept in step with the pipeline source → filtering → interim list → sorting
        /// → this list.
        /// </summary>
        private class GridBoxBindingList<T> : BindingList<T>, IDisposable
        {
            private readonly CompositeDisposable _subscription;

            public GridBoxBindingList(
                IAbstractList<T> source,
                IObservable<SortDescriptions> sorting,
                IObservable<GridBoxFilters> filters,
                Dispatcher dispatcher)
            {
                _subscription = new CompositeDisposable();

                // Holds the filtered rows; the sorting engine reads from here, not from the
                // source.
                var filteringEngineDestination = new InterimAbstractList<T>();
                var filteringEngineSubscription = new FilteringEngine<T>(source, filteringEngineDestination, filters);

                // Because this is a BindingList<T>, the BindingList overload of ToAbstractList is
                // chosen, so sorted output is written into this list through its adapter.
                var sortingEngineSubscription = new SortingEngine<T>(filteringEngineDestination, this.ToAbstractList(dispatcher), sorting);
                // Both engines are disposed together when the list is disposed.
                _subscription.Add(filteringEngineSubscription);
                _subscription.Add(sortingEngineSubscription);
            }

            public void Dispose()
            {
                _subscription?.Dispose();
            }
        }
    }
}
