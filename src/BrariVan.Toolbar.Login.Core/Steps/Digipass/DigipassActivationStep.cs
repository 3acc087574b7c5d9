/*
 * Step for activating a Digipass device after login; it defines only a constructor and takes all
 * of its behaviour from Step.
 */
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Digipass
{
    public class DigipassActivationStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<DigipassActivationStep>();

        public DigipassActivationStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
