/*
 * Sends each region event to every observer in the snapshot. All calls are started first, and
 * their tasks are then combined through ContinueWhenAll on the injected factory. Observers added
 * or removed during a notification do not affect the round already under way.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;

using GarlaTro.UI.Contracts.Modularity.Controllers;

using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows.TabContainer.RegionSubject
{
	#region Class: ParallelContainerRegionSubject

	internal sealed class ParallelContainerRegionSubject : BaseRegionSubject
	{
		private readonly TaskFactory _taskFactory;

		public ParallelContainerRegionSubject(TaskFactory taskFactory)
		{
			// The factory is required because every combined task is built with it.
			Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
			_taskFactory = taskFactory;
		}

		public override Task OnComponentAdded(IUiComponent uiComponent)
		{
			// Reads the volatile list once, so the whole loop sees one consistent set of
			// observers.
			ImmutableList<IContainerRegionObserver> observers = Observers;
			var tasks = new List<Task>();
			foreach (IContainerRegionObserver observer in observers.Data)
			{
				// Each observer is called in turn on the calling thread, and the task it returns
				// is collected.
				tasks.Add(observer.OnComponentAdded(uiComponent));
			}
			return ListOfTaskExtensions.ContinueWhenAll(_taskFactory, tasks);
		}

		public override Task OnComponentInitialized(IUiComponent uiComponent)
		{
			ImmutableList<IContainerRegionObserver> observers = Observers;
			var tasks = new List<Task>();
			foreach (IContainerRegionObserver observer in observers.Data)
			{
				tasks.Add(observer.OnComponentInitialized(uiComponent));
			}
			return ListOfTaskExtensions.ContinueWhenAll(_taskFactory, tasks);
		}

		public override Task OnComponentRemoved(IUiComponent uiComponent)
		{
			ImmutableList<IContainerRegionObserver> observers = Observers;
			var tasks = new List<Task>();
			foreach (IContainerRegionObserver observer in observers.Data)
			{
				tasks.Add(observer.OnComponentRemoved(uiComponent));
			}
			return ListOfTaskExtensions.ContinueWhenAll(_taskFactory, tasks);
		}
	}

	#endregion
}
