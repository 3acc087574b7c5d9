/*
 * Step for setting the required security questions; it defines only a constructor and takes all of
 * its behaviour from Step.
 */
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class SetSecurityQuestionsStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<SetSecurityQuestionsStep>();

        public SetSecurityQuestionsStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
