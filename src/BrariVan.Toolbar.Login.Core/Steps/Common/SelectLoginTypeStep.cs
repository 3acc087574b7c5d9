/*
 * Turns a login type chosen by the caller into the matching step, built by the factory from the
 * same context, and hands that step on through the inherited TransitionToNextStep.
 */
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    /// <summary>
    /// Lets the user choose a login method and moves to its step.
    /// </summary>
    public class SelectLoginTypeStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<SelectLoginTypeStep>();

        public SelectLoginTypeStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }

        /// <summary>
        /// Unlike SelectLoginTypeIfNotSetStep, this ignores RequiredAuthentication, so Password
        /// always leads to the password prompt here, and AzureMFA starts its own step instead of
        /// coming back to selection.
        /// </summary>
        public void SetLoginTypeAndContinue(LoginType loginType)
        {
            Log.Info($"Login type selected: {loginType}");
            Step step;
            switch (loginType)
            {
                case LoginType.Password:
                    step = _stepFactory.CreatePasswordPromptStep(AuthenticationContext);
                    break;
                case LoginType.AzureMFA:
                    step = _stepFactory.CreateAzureMfaStep(AuthenticationContext);
                    break;
                case LoginType.NorteNo:
                    step = _stepFactory.CreateNortenoStep(AuthenticationContext);
                    break;
                case LoginType.Digipass:
                    step = _stepFactory.CreateDigipassStep(AuthenticationContext);
                    break;
                // Only the four listed methods are accepted; anything else throws.
                default:
                    throw new System.NotSupportedException($"'{loginType}' login type is not supported");
            }
            // Only a mapped step gets this far, because an unsupported type throws before any
            // transition is made.
            TransitionToNextStep(step);
        }
    }
}
