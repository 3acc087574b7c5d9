/*
 * Passes region component events on to subscribed observers. The observer list is a copy-on-write
 * ImmutableList that is swapped with CompareExchange, so readers take a consistent snapshot
 * without a lock. Subscribe returns a token, and disposing it removes that observer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;

using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows.TabContainer.RegionSubject
{
	#region Class: BaseRegionSubject

	internal abstract class BaseRegionSubject : IContainerRegionObservable, IContainerRegionObserver
	{
		private volatile ImmutableList<IContainerRegionObserver> _observers = new ImmutableList<IContainerRegionObserver>();

		public abstract Task OnComponentAdded(IUiComponent uiComponent);

		public abstract Task OnComponentInitialized(IUiComponent uiComponent);

		public abstract Task OnComponentRemoved(IUiComponent uiComponent);

		protected ImmutableList<IContainerRegionObserver> Observers
		{
			get { return _observers; }
		}

		public IDisposable Subscribe(IContainerRegionObserver observer)
		{
			ImmutableList<IContainerRegionObserver> current;
			do
			{
				current = Observers;
			}
			while (Interlocked.CompareExchange(ref _observers, current.Add(observer), current) != current);

			return new Subscription(this, observer);
		}

		private void Unsubscribe(IContainerRegionObserver observer)
		{
			ImmutableList<IContainerRegionObserver> current;
			do
			{
				current = Observers;
			}
			while (Interlocked.CompareExchange(ref _observers, current.Remove(observer), current) != current);
		}

		private sealed class Subscription : IDisposable
		{
			private BaseRegionSubject _subject;
			private IContainerRegionObserver _observer;

			public Subscription(BaseRegionSubject subject, IContainerRegionObserver observer)
			{
				_subject = subject;
				_observer = observer;
			}

			public void Dispose()
			{
				// Exchange to null makes repeated or concurrent Dispose calls unsubscribe only
				// once.
				IContainerRegionObserver observer = Interlocked.Exchange(ref _observer, null);
				if (observer == null)
				{
					return;
				}

				_subject.Unsubscribe(observer);
				_subject = null;
			}
		}
	}

	#endregion
}
