/*
 * Turns each OnNext of an IObservable, fetched from the watched object by a getter, into a
 * property change raised through the listener tree. The base value getter always yields null, so
 * only the observable's arrivals matter. The subscription opens on construction and Subscribe and
 * closes on Unsubscribe and Dispose. SubscriptionHolder keeps only a weak reference to the
 * listener, so the source does not hold the listener in memory.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BrariVan.Common.Observers
{
	sealed class ObservableNotificationListener<T, TElement> : ChangeListener<INotifyPropertyChanged>
		where T : INotifyPropertyChanged
	{
		readonly Func<T, IObservable<TElement>> _observableGetter;

		sealed class SubscriptionHolder : IDisposable
		{
			internal SubscriptionHolder(ObservableNotificationListener<T, TElement> owner, IObservable<TElement> observableSource)
			{
				_ownerRef = new WeakReference(owner);
				// Element values are ignored; only their arrival counts. An error or completion
				// disposes the holder.
				_subscription = observableSource.Subscribe(o => OnNewData(), ex => Dispose(), Dispose);
			}

			public void Dispose()
			{
				// Interlocked.Exchange makes the inner subscription be disposed exactly once, even
				// when error, completion and Dispose race.
				var subscription = Interlocked.Exchange(ref _subscription, null);
				if (subscription != null)
				{
					subscription.Dispose();
				}
			}

			void OnNewData()
			{
				var owner = (ObservableNotificationListener<T, TElement>)_ownerRef.Target;
				if (owner != null)
				{
					owner.OnSubscriptionNewData();
				}
				else
				{
					// Once the listener has been collected, the next element ends the
					// subscription.
					Dispose();
				}
			}

			readonly WeakReference _ownerRef;
			IDisposable _subscription;
		}


		public ObservableNotificationListener(BaseChangeListener parent, INotifyPropertyChanged parentObjectValue,
								    Func<T, IObservable<TElement>> getter, string propertyName)
			: base(parent, parentObjectValue, (o) => null, propertyName)
		{
			Guard.ArgumentIsNotNull(getter, "getter");

			_observableGetter = getter;
			OpenSubscription();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseSubscription();
			}

			base.Dispose(disposing);
		}


		protected override void Subscribe(bool applyToCurrent, OwnedValue valuePair)
		{
			base.Subscribe(applyToCurrent, valuePair);
			// The getter is read afresh after the base has subscribed.
			OpenSubscription();
		}


		protected override void Unsubscribe(bool applyToCurrent)
		{
			CloseSubscription();
			base.Unsubscribe(applyToCurrent);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnSubscriptionNewData()
		{
			// While suspended, a notification is dropped rather than queued.
			if (!IsSuspended)
			{
				// The atomic increment gives each change from this listener a distinct, rising id.
				RaiseChangeCallbackInTree(new PropertyChange(Interlocked.Increment(ref _changeId), PropertyName));
			}
		}


		void OpenSubscription()
		{
			var observableSource = _observableGetter((T)Target);
			// A null observable means no subscription and no notifications until the next
			// Subscribe.
			if (observableSource != null)
			{
				_subscription = new SubscriptionHolder(this, observableSource);
			}
		}


		void CloseSubscription()
		{
			if (_subscription != null)
			{
				_subscription.Dispose();
				_subscription = null;
			}
		}

		SubscriptionHolder _subscription;
		int _changeId;
	}
}
