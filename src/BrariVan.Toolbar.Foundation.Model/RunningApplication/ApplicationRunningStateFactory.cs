/*
 * Creates an ApplicationRunningState for each launchable it is given, after logging the
 * launchable's name. The launcher factory is passed on, so every launch of that application calls
 * it for its own launcher. No queue is passed, so each running state creates its own event queue.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
	internal sealed class ApplicationRunningStateFactory : IApplicationRunningStateFactory
	{
		private readonly Func<IAppInstanceLauncher> _appInstanceLauncherFactory;
		private static readonly ILog Log = LogManager.GetLogger<ApplicationRunningStateFactory>();

		public ApplicationRunningStateFactory(Func<IAppInstanceLauncher> appInstanceLauncherFactory)
		{
			_appInstanceLauncherFactory = appInstanceLauncherFactory;
		}

		public IApplicationRunningState Create(ILaunchable launchable)
		{
			string name = launchable.Name;
			Log.InfoFormat("Creating application running state for {0}", name);
			return new ApplicationRunningState(launchable, _appInstanceLauncherFactory);
		}
	}
}
