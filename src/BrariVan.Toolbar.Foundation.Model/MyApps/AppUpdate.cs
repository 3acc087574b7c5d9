/*
 * Pairs a change to apply to a modifiable app with a flag saying whether that change is already
 * reflected on the server.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
	internal class AppUpdate
	{
		public AppUpdate(Action<IModifiableToolbarApp> action, bool synchronizedWithServer)
		{
			Action = action;
			SynchronizedWithServer = synchronizedWithServer;
		}

		public Action<IModifiableToolbarApp> Action { get; private set; }
		public bool SynchronizedWithServer { get; private set; }
	}
}
