/*
 * Decides what follows a successful authentication by checking the context's pending requirements
 * in a fixed priority: Digipass activation, then Norteno activation, then security questions, then
 * password change. Only when none of them is set does it move to the terminal step. Only the first
 * matching requirement is handled here, and its step is returned at once without waiting for user
 * input.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class AuthenticatedStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<AuthenticatedStep>();

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            return Task.FromResult(GetNextState());
        }

        /// <summary>
        /// Example: when MustSetSecurityQuestions and MustChangePassword are both true, the
        /// security-questions step wins.
        /// </summary>
        private Step GetNextState()
        {
            if (AuthenticationContext.MustActivateDigipass)
            {
                return _stepFactory.CreateDigipassActivationStep(AuthenticationContext);
            }

            if (AuthenticationContext.MustActivateNorteno)
            {
                return _stepFactory.CreateNortenoActivationStep(AuthenticationContext);
            }

            if (AuthenticationContext.MustSetSecurityQuestions)
            {
                return _stepFactory.CreateSetSecurityQuestionsStep(AuthenticationContext);
            }

            if (AuthenticationContext.MustChangePassword)
            {
                return _stepFactory.CreateChangePasswordStep(AuthenticationContext);
            }

            return _stepFactory.CreateTerminalStep(AuthenticationContext);
        }

        public AuthenticatedStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
