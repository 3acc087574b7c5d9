/*
 * Launch step that fills the launch message's environment variable collection through the provider
 * and reports success once the provider completes; an exception from the provider propagates out
 * of the step.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System.Threading;
	using System.Threading.Tasks;

	using BrariVan.Toolbar.Applications.Contracts;
	using BrariVan.Toolbar.Applications.Contracts.MyApps;
	using BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables;
	using BrariVan.Toolbar.Foundation.Model.RunningApplication;

	internal sealed class PopulateEnvironmentVariablesLaunchStep : IPopulateEnvironmentVariablesLaunchStep
	{
		private readonly IEnvironmentVariablesProvider _environmentVariablesProvider;

		public PopulateEnvironmentVariablesLaunchStep(IEnvironmentVariablesProvider environmentVariablesProvider)
		{
			_environmentVariablesProvider = environmentVariablesProvider;
		}

		public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
		{
			// The message and its own EnvironmentVariables collection are both passed, so the
			// provider writes into the collection the message carries; this step does not use the
			// state, progress tracker or cancellation token.
			await _environmentVariablesProvider.PopulateEnvironmentVariables(launchMessage, launchMessage.EnvironmentVariables);

			return StepResult.Successful();
		}
	}
}
