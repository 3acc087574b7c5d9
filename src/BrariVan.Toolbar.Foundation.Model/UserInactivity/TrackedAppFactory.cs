/*
 * Builds tracked-app instances for a given launchable app, passing along the user inactivity
 * service and command-line arguments it was constructed with, so each instance starts with no
 * active subscription and its own lock.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	internal class TrackedAppFactory : ITrackedAppFactory
	{
		private readonly IUserInactivityService _userInactivityService;
		private readonly ICommandLineArguments _commandLineArguments;

		public TrackedAppFactory(IUserInactivityService userInactivityService, ICommandLineArguments commandLineArguments)
		{
			_userInactivityService = userInactivityService;
			_commandLineArguments = commandLineArguments;
		}

		public ITrackedApp Create(ILaunchable app)
		{
			return new TrackedApp(app, _userInactivityService, _commandLineArguments);
		}
	}
}
