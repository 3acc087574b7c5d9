/*
 * Guards an app launch against running in WebSSO-less mode by cancelling the launch when the user
 * is authenticated without SAML, the app is not a web app, and the launch message does not allow
 * running without WebSSO. The user is shown an error naming the app first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using JetBrains.Annotations;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.LaunchService
{
    [UsedImplicitly]
    internal sealed class CheckWebSsoLessModeStep : ICheckWebSsoLessModeStep
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IUserMessageService _userMessageService;

        public CheckWebSsoLessModeStep(
            IToolbarContext toolbarContext,
            IUserMessageService userMessageService)
        {
            _toolbarContext = toolbarContext;
            _userMessageService = userMessageService;
        }

        public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            // Any one true condition succeeds immediately; for example an unauthenticated user or
            // a SAML login always passes, as does a web app.
            if (_toolbarContext.IsAuthenticated == false
                || _toolbarContext.AuthenticatedWithSaml
                || launchMessage.Launchable.IsWebApp
                || launchMessage.CanRunWithoutWebSso)
                return StepResult.Successful();

            var appName = launchMessage.Launchable.DisplayName;
            
            // CancellationToken.None keeps the step's own token from aborting the message, and the
            // step waits for Show to finish before reporting cancellation.
            await _userMessageService.Show(
                UserMessageType.ErrorOnWebSsoLessApplicationStartup,
                CancellationToken.None,
                appName);

            return StepResult.Cancelled($"Application `{appName}` does not support WebSSO less mode");
        }
    }
}
