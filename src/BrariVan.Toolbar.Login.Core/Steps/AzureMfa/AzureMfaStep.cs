/*
 * Runs the Azure multi-factor step of the login flow. It completes through the SAML handling it
 * inherits from WebBasedStep. A retry does not reset this step; it hands control to a new instance
 * built on the same authentication context.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.AzureMfa
{
    public class AzureMfaStep : WebBasedStep
    {
        public AzureMfaStep(
            IStepFactory stepFactory,
            AuthenticationContext authenticationContext,
            ISamlAssertionParser samlAssertionParser) : base(stepFactory, authenticationContext, samlAssertionParser)
        {
            _samlAssertionParser = samlAssertionParser;
        }

        /// <summary>
        /// Moves to a fresh Azure MFA step, because this step's task can complete only once.
        /// </summary>
        public void TryAgain()
        {
            // Reuses the current context, so the retry keeps the state gathered so far.
            AzureMfaStep nextStep = _stepFactory.CreateAzureMfaStep(AuthenticationContext);
            TransitionToNextStep(nextStep);
        }
    }
}
