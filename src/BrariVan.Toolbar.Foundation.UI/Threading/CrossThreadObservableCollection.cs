/*
 * Observable collection that delivers each change to every subscriber on that subscriber's thread.
 * A handler whose target is a dispatcher-bound object with no access from the current thread is
 * invoked synchronously through that object's dispatcher. Any other handler, including a static
 * one, runs directly on the raising thread.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Threading
{
    public class CrossThreadObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Declared as a field-like override so that OnCollectionChanged can walk its own
        /// invocation list.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                var eventHandler = CollectionChanged;
                if (eventHandler != null)
                {
                    foreach (NotifyCollectionChangedEventHandler nh in eventHandler.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>())
                    {
                        var dispatcherObject = nh.Target as DispatcherObject;
                        if (dispatcherObject != null && dispatcherObject.CheckAccess() == false)
                            dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, nh, this, e);
                        else
                            nh(this, e);
                    }
                }
            }
        }
    }
}
