/*
 * Replaces ObservableCollection's CollectionChanged raising with a loop over each subscriber. A
 * subscriber whose target is a WPF DispatcherObject owned by another thread gets its call queued
 * on that thread's dispatcher. Every other subscriber is called at once on the current thread.
 * PropertyChanged is not routed this way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
  public class MTObservableCollection<T> : ObservableCollection<T>
  {
    public MTObservableCollection() { }

    public MTObservableCollection(List<T> list) : base(list) { }

    public MTObservableCollection(IEnumerable<T> collection) : base(collection) { }

    /// <summary>
    /// Redeclaring the event lets OnCollectionChanged below read its invocation list and call each
    /// handler itself.
    /// </summary>
    public override event NotifyCollectionChangedEventHandler CollectionChanged;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // Copying the delegate first keeps the null check and the loop on the same handler list.
      var eh = CollectionChanged;
      if (eh != null)
      {
        foreach (var nh in eh.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>())
        {
          // A handler is marshalled only when it is an instance method on a DispatcherObject whose
          // dispatcher is not the current thread's. Static handlers and plain objects run inline.
          if (nh.Target is DispatcherObject dispatcherObject && dispatcherObject.Dispatcher != null && !dispatcherObject.Dispatcher.CheckAccess())
          {
            // The queued call carries a fresh Reset rather than e, so the listener reloads the
            // whole list when it runs later instead of applying indices that may no longer match.
            dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (Action)(() => nh.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))));
          }
          else
          {
            nh.Invoke(this, e);
          }
        }
      }
    }
  }
}
