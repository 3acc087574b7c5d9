using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using System.Threading;

namespace BrariVan.Toolbar.Lite.Model.AppLaunch
{
	/// <summary>
	/// Represents a launch step that checks whether the application can be launched based on the whether user has not SAML
	/// </summary>
	internal sealed class CheckLiteWebSsoLessModeStep : ICheckWebSsoLessModeStep
	{
		private readonly IToolbarContext _toolbarContext;
		private readonly IUserMessageService _userMessageService;

		/// <summary>
		/// Represents constructor for <see cref="CheckLiteWebSsoLessModeStep"/> instance.
		/// </summary>
		/// <param name="toolbarContext">Toolbar Context.</param>
		/// <param name="userMessageService">User message service.</param>
		public CheckLiteWebSsoLessModeStep(IToolbarContext toolbarContext, IUserMessageService userMessageService)
		{
			_toolbarContext = toolbarContext;
			_userMessageService = userMessageService;
		}

		/// <summary>
		/// Perform the check step.
		/// </summary>
		/// <param name="launchMessage">The app to check.</param>
		/// <param name="appLaunchingState">The current state of the app that is launching.</param>
		/// <param name="progressTracker">Tracker for UI for current launch flow.</param>
		/// <returns>A successful result if the application can be launched, otherwise a cancelled result.</returns>
		public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
		{
			// Any SAML-authenticated user passes. The application's own flag is only consulted
			// when there is no SAML session.
			if (_toolbarContext.AuthenticatedWithSaml)
			{
				return StepResult.Successful();
			}

			if (launchMessage.CanRunWithoutWebSso)
			{
				return StepResult.Successful();
			}

			var appName = launchMessage.Launchable.DisplayName;
			// Uses CancellationToken.None, so the message is still shown even if the launch itself
			// has been cancelled. The step waits until the message completes before cancelling.
			await _userMessageService.Show(UserMessageType.ErrorOnWebSsoLessApplicationStartup, CancellationToken.None, appName);
			return StepResult.Cancelled($"Application `{appName}` does not support WebSSO less mode");
		}
	}
}
