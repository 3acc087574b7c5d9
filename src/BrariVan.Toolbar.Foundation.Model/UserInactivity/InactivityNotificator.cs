/*
 * Links the toolbar's lock state to the running apps that subscribed over Synapse. Each subscribed
 * app instance gets one subject, looked up by process id or app instance id. Inactivate, Activate
 * and ActivationCanceled push actions into that subject, and StopNotifying completes and removes
 * it. Activation requests from apps go out through the ActivationRequested event. A lookup that
 * finds no running instance throws.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	/// <summary>
	/// Streams lock, unlock and activation-canceled notices to the running apps that subscribed to
	/// inactivity over Synapse, and passes on their activation requests.
	/// </summary>
	[ManualRegistration]
	internal class InactivityNotificator : IInactivityNotificator, IInactivityServiceProvider
	{
		private readonly IRunningApplicationRepository _runningApplicationRepository;
		/// <summary>
		/// Keyed by app instance. A Subject passes on only what is sent after someone subscribes,
		/// so earlier notices are lost.
		/// </summary>
		private readonly ConcurrentDictionary<IRunningApplication, Subject<InactivityActionType>> _subscribers =
			new ConcurrentDictionary<IRunningApplication, Subject<InactivityActionType>>();

		/// <summary>
		/// Empty default handlers let the code raise the events without a null check.
		/// </summary>
		public event Action<IRunningApplication> ActivationRequested = x => { };

		public event Action<IRunningApplication> AppSubscribed = x => { };

		public InactivityNotificator(IRunningApplicationRepository runningApplicationRepository)
		{
			_runningApplicationRepository = runningApplicationRepository;
		}

		public IObservable<InactivityActionType> GetInactivityStreaming(int processId)
		{
			// Defer runs the lookup and raises AppSubscribed on each subscription, not when the
			// stream is requested. A failed lookup reaches the subscriber as OnError.
			return Observable.Defer(() => Subscribe(Find(x => x.ProcessId == processId, processId)));
		}

		public IObservable<InactivityActionType> GetInactivityStreaming(string entryPointInstanceId)
		{
			return Observable.Defer(() => Subscribe(Find(x => x.LaunchMessage.AppInstanceId == entryPointInstanceId, entryPointInstanceId)));
		}

		public Task ActivateLockedApp(int processId)
		{
			// Find throws synchronously here, so the caller gets an exception rather than a
			// faulted task.
			ActivationRequested(Find(x => x.ProcessId == processId, processId));
			return Task.CompletedTask;
		}

		public Task ActivateLockedApp(string entryPointInstanceId)
		{
			ActivationRequested(Find(x => x.LaunchMessage.AppInstanceId == entryPointInstanceId, entryPointInstanceId));
			return Task.CompletedTask;
		}

		public bool Inactivate(IRunningApplication app)
		{
			return Notify(app, InactivityActionType.Lock);
		}

		public bool Activate(IRunningApplication app)
		{
			return Notify(app, InactivityActionType.Unlock);
		}

		public bool ActivationCanceled(IRunningApplication app)
		{
			return Notify(app, InactivityActionType.ActivationCanceled);
		}

		public void StopNotifying(IRunningApplication app)
		{
			// Completes the app's stream. A later subscription creates a new subject.
			if (_subscribers.TryRemove(app, out Subject<InactivityActionType> subject))
			{
				subject.OnCompleted();
			}
		}

		/// <summary>
		/// False when the app never subscribed, so it cannot lock or unlock itself.
		/// </summary>
		private bool Notify(IRunningApplication app, InactivityActionType action)
		{
			if (!_subscribers.TryGetValue(app, out Subject<InactivityActionType> subject))
			{
				return false;
			}

			subject.OnNext(action);
			return true;
		}

		private IObservable<InactivityActionType> Subscribe(IRunningApplication app)
		{
			// GetOrAdd makes repeated subscriptions by one app share one subject, yet
			// AppSubscribed is raised on every subscription.
			Subject<InactivityActionType> subject = _subscribers.GetOrAdd(app, x => new Subject<InactivityActionType>());
			AppSubscribed(app);
			return subject;
		}

		private IRunningApplication Find(Func<IRunningApplication, bool> predicate, object id)
		{
			// Searches the instances of every running app and takes the first match.
			return _runningApplicationRepository.GetRunningApplications()
				.SelectMany(x => x.Instances)
				.FirstOrDefault(predicate)
				?? throw new InvalidOperationException("No running application for " + id);
		}
	}
}
