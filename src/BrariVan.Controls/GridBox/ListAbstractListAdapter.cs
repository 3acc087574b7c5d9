/*
 * Applies incoming change events to an IList<T> on the UI dispatcher and republishes element
 * property changes as Update events. One Subscription is kept per list element, at the same index.
 * A PropertyChanged on any element then becomes an Update event that carries the element's current
 * index. Subscribers receive those Update events and the Reset event produced for Initialize. The
 * apply methods are virtual and take a target list, so UpdateSubscriptions can replay changes
 * against ListStub, which ignores writes, and adjust only the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
	internal class ListAbstractListAdapter<T> : IAbstractList<T>
	{
		private readonly IList<T> _list;
		private readonly Dispatcher _uiDispatcher;
		/// <summary>
		/// True while OnNext applies a change. UpdateSubscriptions does nothing then, so
		/// subscriptions are not adjusted twice for one change.
		/// </summary>
		private bool _isProcessingOnNext;

		private readonly Subject<AbstractListChangeEvent<T>> _events = new Subject<AbstractListChangeEvent<T>>();
		/// <summary>
		/// Invariant: entry i watches _list[i]. Insert, remove, replace and reset keep both in
		/// step.
		/// </summary>
		private List<Subscription> _subscriptions = new List<Subscription>();

		public ListAbstractListAdapter(IList<T> list, Dispatcher uiDispatcher)
		{
			Guard.ArgumentIsNotNull(list, "list");

			_list = list;
			_uiDispatcher = uiDispatcher;

			CreateSubscriptions();
		}

		public virtual IDisposable Subscribe(IObserver<AbstractListChangeEvent<T>> observer)
		{
			Guard.ArgumentIsNotNull(observer, "observer");

			return _events.Subscribe(observer);
		}

		public void OnNext(AbstractListChangeEvent<T> value)
		{
			Guard.ArgumentIsNotNull(value, "value");
			// Throws InvalidOperationException when called from a thread other than the
			// dispatcher's.
			_uiDispatcher.VerifyAccess();

			// A count mismatch means the list changed outside the adapter, so every subscription
			// is rebuilt from the current contents before the changes are applied.
			if (_list.Count != _subscriptions.Count)
			{
				ReleaseSubscriptions();
				CreateSubscriptions();
			}

			foreach (var change in value.Items)
			{
				// The flag and the start/stop hooks bracket each change. The finally clause clears
				// the flag and calls the stop hook even when applying the change throws.
				_isProcessingOnNext = true;
				OnStartChangeProcessing(change);
				try
				{

					switch (change.ChangeType)
					{
						case AbstractListChangeType.Initialize:
							OnInitializeItem(change);
							break;
						case AbstractListChangeType.Insert:
							OnInsertItem(change, _list);
							break;
						case AbstractListChangeType.Remove:
							OnRemoveItem(change, _list);
							break;
						case AbstractListChangeType.Replace:
							OnReplaceItem(change, _list);
							break;
						case AbstractListChangeType.Move:
							OnMoveItem(change, _list);
							break;
						case AbstractListChangeType.Reset:
							OnResetItem(change, _list);
							break;
						// Update changes no membership, so neither the list nor the subscriptions
						// are touched.
						case AbstractListChangeType.Update:
							break;
						default:
							throw new NotSupportedException(change.ChangeType.ToString());
					}
				}
				finally
				{
					_isProcessingOnNext = false;
					OnStopChangeProcessing(change);
				}
			}
		}

		/// <summary>
		/// Errors and completion from the source are swallowed and never reach subscribers.
		/// </summary>
		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}

		/// <summary>
		/// Unhooks every element handler before completing the subject's lifetime.
		/// </summary>
		public virtual void Dispose()
		{
			ReleaseSubscriptions();
			_events.Dispose();
		}

		/// <summary>
		/// Used after the list itself has already been changed. Each change is applied to ListStub,
		/// whose writes are no-ops, so only _subscriptions moves. Initialize is not handled here
		/// and throws NotSupportedException.
		/// </summary>
		protected void UpdateSubscriptions(AbstractListChangeEvent<T> value)
		{
			if (_isProcessingOnNext)
			{
				return;
			}

			_uiDispatcher.VerifyAccess();

			foreach (var change in value.Items)
			{
				switch (change.ChangeType)
				{
					case AbstractListChangeType.Insert:
						OnInsertItem(change, ListStub<T>.Instance);
						break;
					case AbstractListChangeType.Remove:
						OnRemoveItem(change, ListStub<T>.Instance);
						break;
					case AbstractListChangeType.Replace:
						OnReplaceItem(change, ListStub<T>.Instance);
						break;
					case AbstractListChangeType.Move:
						OnMoveItem(change, ListStub<T>.Instance);
						break;
					case AbstractListChangeType.Reset:
						OnResetItem(change, ListStub<T>.Instance);
						break;
					case AbstractListChangeType.Update:
						break;
					default:
						throw new NotSupportedException(change.ChangeType.ToString());
				}
			}
		}

		/// <summary>
		/// Watches one element. If the element implements INotifyPropertyChanged, each change is
		/// reported as an Update event whose index is found with IndexOf when the event fires, so
		/// earlier moves do not matter. With duplicate elements, IndexOf gives the first match.
		/// </summary>
		private class Subscription : IDisposable
		{
			private readonly T _value;
			private readonly IObserver<AbstractListChangeEvent<T>> _observer;
			private readonly IList<T> _list;
			private INotifyPropertyChanged _notifyPropertyChanged;

			public Subscription(T value, IObserver<AbstractListChangeEvent<T>> observer, IList<T> list)
			{
				_value = value;
				_observer = observer;
				_list = list;

				var np = value as INotifyPropertyChanged;
				if (np != null)
				{
					_notifyPropertyChanged = np;
					_notifyPropertyChanged.PropertyChanged += OnTargetPropertyChanged;
				}
			}

			public void Dispose()
			{
				if (_notifyPropertyChanged != null)
				{
					_notifyPropertyChanged.PropertyChanged -= OnTargetPropertyChanged;
					_notifyPropertyChanged = null;
				}
			}

			private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Ignores events that still arrive after Dispose has unhooked the handler.
				if(_notifyPropertyChanged == null)
				{
					return;
				}

				var index = _list.IndexOf(_value);
				_observer.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateUpdateEvent(index, _value)));
			}
		}

		protected virtual void OnStartChangeProcessing(AbstractListChangeItem<T> change)
		{
		}

		protected virtual void OnStopChangeProcessing(AbstractListChangeItem<T> change)
		{
		}

		/// <summary>
		/// The item's contents are not used. The subscribers get a Reset event built from the whole
		/// current list.
		/// </summary>
		protected virtual void OnInitializeItem(AbstractListChangeItem<T> item)
		{
			_events.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateResetEvent(_list)));
		}

		/// <summary>
		/// A move is handled as removing at OldIndex and inserting at NewIndex.
		/// </summary>
		protected virtual void OnMoveItem(AbstractListChangeItem<T> item, IList<T> targetList)
		{
			OnReplaceItem(item, targetList);
		}

		/// <summary>
		/// Replaces every subscription with one for each element of the change, and makes the
		/// target list contain exactly those elements. item.Elements is enumerated twice.
		/// </summary>
		protected virtual void OnResetItem(AbstractListChangeItem<T> item, IList<T> targetList)
		{
			ReleaseSubscriptions();

			_subscriptions = new List<Subscription>(item.Elements.Count());
			targetList.Clear();

			foreach (var newItem in item.Elements)
			{
				targetList.Add(newItem);
				_subscriptions.Add(new Subscription(newItem, _events, _list));
			}
		}

		/// <summary>
		/// When the indexes differ, NewIndex counts positions after the removal. For example, with
		/// OldIndex 1 and NewIndex 3, [a,b,c,d,e] becomes [a,c,d,e] and then [a,c,d,x,e].
		/// </summary>
		protected virtual void OnReplaceItem(AbstractListChangeItem<T> item, IList<T> targetList)
		{
			if (item.OldIndex != item.NewIndex)
			{
				targetList.RemoveAt(item.OldIndex);
				_subscriptions[item.OldIndex].Dispose();
				_subscriptions.RemoveAt(item.OldIndex);

				targetList.Insert(item.NewIndex, item.NewValue);
				_subscriptions.Insert(item.NewIndex, new Subscription(item.NewValue, _events, _list));
			}
			else
			{
				targetList[item.NewIndex] = item.NewValue;
				_subscriptions[item.NewIndex].Dispose();
				_subscriptions[item.NewIndex] = new Subscription(item.NewValue, _events, _list);
			}
		}

		protected virtual void OnRemoveItem(AbstractListChangeItem<T> item, IList<T> targetList)
		{
			targetList.RemoveAt(item.OldIndex);
			_subscriptions[item.OldIndex].Dispose();
			_subscriptions.RemoveAt(item.OldIndex);
		}

		protected virtual void OnInsertItem(AbstractListChangeItem<T> item, IList<T> targetList)
		{
			targetList.Insert(item.NewIndex, item.NewValue);
			_subscriptions.Insert(item.NewIndex, new Subscription(item.NewValue, _events, _list));
		}

		/// <summary>
		/// Disposes the subscriptions but leaves the list in place. Each caller then replaces
		/// _subscriptions with a new list.
		/// </summary>
		private void ReleaseSubscriptions()
		{
			foreach (var subscription in _subscriptions)
			{
				subscription.Dispose();
			}
		}

		private void CreateSubscriptions()
		{
			_subscriptions = new List<Subscription>(_list.Count);
			// Each subscription reports indexes against _list, not against any target list passed
			// to the apply methods.
			_subscriptions.AddRange(_list.Select(i => new Subscription(i, _events, _list)));
		}
	}
}
