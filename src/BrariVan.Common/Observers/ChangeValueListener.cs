/*
 * A ChangeListener that also republishes every change to typed observers. Each change carries the
 * current property value, passed through a converter together with its owning object. Observers
 * live in a lazily created set guarded by a lock on the Lazy wrapper. Notification copies the set
 * under that lock and calls observers outside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BrariVan.Common.Properties;
using BrariVan.Common.Threading;

namespace BrariVan.Common.Observers
{
	class ChangeValueListener<T, TProperty, TValue> : ChangeListener<TProperty>, IChangeValueListener<TProperty, TValue>
		where T : INotifyPropertyChanged
		where TProperty : INotifyPropertyChanged
	{
		/// <summary>
		/// Because this is a HashSet, an observer subscribed twice is stored once, and disposing
		/// either subscription removes it for both.
		/// </summary>
		readonly Lazy<HashSet<IObserver<PropertyChange<TValue>>>> _valueObservers = 
			new Lazy<HashSet<IObserver<PropertyChange<TValue>>>>(() => new HashSet<IObserver<PropertyChange<TValue>>>());

		readonly Func<T, TValue, TValue> _valueConveter;

		public ChangeValueListener(BaseChangeListener parent, INotifyPropertyChanged parentObjectValue, 
							     Func<INotifyPropertyChanged, object> getter, Func<T, TValue, TValue> valueConveter, string propertyName)
			: base(parent, parentObjectValue, o => getter(o), propertyName)
		{
			Guard.ArgumentIsNotNull(valueConveter, "valueConveter");

			_valueConveter = valueConveter;
		}

		public IDisposable Subscribe(IObserver<PropertyChange<TValue>> observer)
		{
			Guard.ArgumentIsNotNull(observer, "observer");

			lock (_valueObservers)
			{
				_valueObservers.Value.Add(observer);
			}

			return new Subscriber(this, observer);
		}

		sealed class Subscriber : IDisposable
		{
			readonly ChangeValueListener<T, TProperty, TValue> _changeValueListener;
			readonly IObserver<PropertyChange<TValue>> _observer;
			readonly Latch _disposeLatch = new Latch();

			public Subscriber(ChangeValueListener<T, TProperty, TValue> changeValueListener, IObserver<PropertyChange<TValue>> observer)
			{
				_changeValueListener = changeValueListener;
				_observer = observer;
			}

			public void Dispose()
			{
				// The latch lets only the first Dispose call remove the observer.
				if (_disposeLatch.TryEnter())
				{
					_changeValueListener.RemoveObserver(_observer);
				}
			}
		}

		void RemoveObserver(IObserver<PropertyChange<TValue>> observer)
		{
			Guard.ArgumentIsNotNull(observer, "observer");

			lock (_valueObservers)
			{
				_valueObservers.Value.Remove(observer);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RaiseChangeCallbackInTree(PropertyChange change)
		{
			// The base runs first, so the tree's own callbacks fire before the typed observers.
			base.RaiseChangeCallbackInTree(change);

			IObserver<PropertyChange<TValue>>[] observersSnapshot;


			lock (_valueObservers)
			{
				observersSnapshot = _valueObservers.Value.ToArray();
			}

			// A null value leaves default(TValue), for example 0 for int, before conversion.
			// Otherwise the value is cast to TValue and the owner is cast to T, and a mismatched
			// type throws.
			var ownedValue = SelfValue;
			var value = default(TValue);
		    if (ownedValue.Value != null)
		    {
                value = (TValue)ownedValue.Value;
		    }

			var newChange = change.WithValue(_valueConveter((T)ownedValue.Owner, value));

			// Observers added or removed during this loop only take part from the next change on.
			foreach (var observer in observersSnapshot)
			{
				observer.OnNext(newChange);
			}
		}
	}
}
