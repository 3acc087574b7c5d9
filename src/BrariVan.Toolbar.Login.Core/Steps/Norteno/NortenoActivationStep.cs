/*
 * Step for activating Norteno after login; it defines only a constructor and takes all of its
 * behaviour from Step.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Norteno
{
    public class NortenoActivationStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<NortenoActivationStep>();

        public NortenoActivationStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
