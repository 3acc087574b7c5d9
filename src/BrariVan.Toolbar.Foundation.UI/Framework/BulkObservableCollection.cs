/*
 * A collection with batch operations that edit the inner Items list directly, so no event fires
 * per item. Each batch ends with one Count change, one indexer ("Item[]") change and one
 * collection-change event. Those events go through the dispatcher-aware OnCollectionChanged of the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.Framework;

public class BulkObservableCollection<T> : MTObservableCollection<T>
{
    public BulkObservableCollection() : this(new List<T> { }) { }

    public BulkObservableCollection(List<T> list) : base(list) { }

    public BulkObservableCollection(IEnumerable<T> collection) : base(collection) { }

    public void AddRange(IEnumerable<T> range)
    {
        // The old count becomes the start index in the Add event. For example, adding 3 items to a
        // list of 5 reports them at index 5. range is read twice, once to add and once by ToList
        // for the event, so it must yield the same items both times.
        var index = Items.Count;
        foreach (var item in range)
        {
            Items.Add(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, range.ToList(), index));
    }

    /// <summary>
    /// Runs any edit on the raw list, then raises a single event with no item details. The
    /// one-argument NotifyCollectionChangedEventArgs constructor accepts only Reset, so any other
    /// changedActionType throws there.
    /// </summary>
    public void Execute(Action<IList<T>> itemsAction, NotifyCollectionChangedAction changedActionType = NotifyCollectionChangedAction.Reset)
    {
        itemsAction(Items);

        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(changedActionType));
    }

    public void Reset(IEnumerable<T> range)
    {
        // The clear sends only Reset, so listeners drop all items. AddRange then sends Count,
        // indexer and Add for the new items, which gives two collection events per call.
        Items.Clear();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        AddRange(range);
    }
}
