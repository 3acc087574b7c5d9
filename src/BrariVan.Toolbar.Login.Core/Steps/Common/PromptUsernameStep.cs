/*
 * Accepts the username the user enters, records the remember-username choice, and moves on to
 * login type selection through the base class's transition.
 */
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class PromptUsernameStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<PromptUsernameStep>();

        public PromptUsernameStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }

        /// <summary>
        /// An empty username only shows an error and returns without a transition. When
        /// CanChangeUsername is false, the entered value is ignored and the existing username is
        /// kept, but RememberUsername is still updated.
        /// </summary>
        public void SetUsernameAndContinue(string username, bool rememberUsername)
        {
            if (string.IsNullOrEmpty(username))
            {
                ShowError("Please enter username");
                return;
            }
            CloseError();
            AuthenticationContext.RememberUsername = rememberUsername;
            if (AuthenticationContext.CanChangeUsername)
            {
                Log.Info($"Username set: '{username}', continuing to login type selection.");
                AuthenticationContext.Username = username;
            }
            else
            {
                Log.Info($"Username editing is disabled, continuing with {AuthenticationContext.Username}.");
            }
            var selectLoginTypeStep = _stepFactory.CreateSelectLoginTypeIfNotSetStep(AuthenticationContext);
            TransitionToNextStep(selectLoginTypeStep);
        }
    }
}
