/*
 * First step of every run, created by the state machine; it picks the entry path from
 * UseTransparentAuthentication without asking the user for anything.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class InitializingStep : Step
    {
        public InitializingStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            Step step;
            // Without transparent authentication the flow goes to the username check; with it, a
            // transparent attempt comes first.
            if (!AuthenticationContext.UseTransparentAuthentication)
            {
                step = _stepFactory.CreatePromptUsernameIfNotSetStep(AuthenticationContext);
            }
            else
            {
                step = _stepFactory.CreateTransparentAuthenticationStep(AuthenticationContext);
            }
            return Task.FromResult(step);
        }
    }
}
