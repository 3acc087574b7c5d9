/*
 * Combines several progress-observer factories into one by subscribing every observer they manage
 * to create to a single Reactive Subject, so each progress notification reaches all of them. It
 * reports success only when at least one inner factory produced an observer.
 */
using System;
using System.Reactive.Subjects;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
	internal sealed class AggregateMissionControlEntryPointInstanceProgressObserverFactory : IMissionControlEntryPointInstanceProgressObserverFactory
	{
		private readonly IMissionControlEntryPointInstanceProgressObserverFactory[] _observers;

		public AggregateMissionControlEntryPointInstanceProgressObserverFactory(IMissionControlEntryPointInstanceProgressObserverFactory[] observers)
		{
			Guard.ArgumentIsNotNull(observers, "observers");

			_observers = observers;
		}

		public bool TryCreate(DesktopShellEntryPointLaunchingEventDto instance, out IObserver<DesktopShellProgressDto> observer)
		{
			Subject<DesktopShellProgressDto> aggregateObserver = new Subject<DesktopShellProgressDto>();

			// Factories are asked in array order, which is also the order in which their observers
			// are subscribed; a factory that declines is simply skipped.
			foreach (var innerObserverFactory in _observers)
			{
				IObserver<DesktopShellProgressDto> innerObserver;

				if (innerObserverFactory.TryCreate(instance, out innerObserver))
				{
					aggregateObserver.Subscribe(innerObserver);
				}
			}

			// The out value is assigned even when no factory succeeded, so on false the caller
			// receives a subject with no subscribers.
			observer = aggregateObserver;

			return aggregateObserver.HasObservers;
		}
	}
}
