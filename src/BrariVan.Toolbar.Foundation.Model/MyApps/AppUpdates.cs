/*
 * Collects pending changes for an app in the order they were added, and replays them on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
	internal class AppUpdates
	{
		private readonly List<AppUpdate> _updates = new List<AppUpdate>();

		public bool IsFullySynchronized
		{
			get
			{
				// This is also true when no update was added, because All over an empty list is
				// true.
				return _updates.All(x => x.SynchronizedWithServer);
			}
		}

		public void AddUpdate(Action<IModifiableToolbarApp> action, bool synchronizedWithServer)
		{
			_updates.Add(new AppUpdate(action, synchronizedWithServer));
		}

		public void ApplyTo(IModifiableToolbarApp app)
		{
			// Updates run in insertion order, so each action sees the effects of the ones before
			// it.
			foreach (var appUpdate in _updates)
			{
				appUpdate.Action(app);
			}
		}
	}
}
