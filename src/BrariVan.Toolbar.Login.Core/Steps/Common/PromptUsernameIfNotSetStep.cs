/*
 * Skips the username prompt when the context already holds a username and goes straight to login
 * type selection; otherwise it hands over to the prompt step. The choice is made at once from the
 * context.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class PromptUsernameIfNotSetStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<PromptUsernameIfNotSetStep>();

        public PromptUsernameIfNotSetStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            Log.Debug($"AuthenticationContext.Username: {AuthenticationContext.Username}");
            // An empty string counts as unset, just like null.
            var step = !string.IsNullOrEmpty(AuthenticationContext.Username)
                           ? (Step)_stepFactory.CreateSelectLoginTypeIfNotSetStep(AuthenticationContext)
                           : _stepFactory.CreatePromptUsernameStep(AuthenticationContext);
            return Task.FromResult(step);
        }
    }
}
