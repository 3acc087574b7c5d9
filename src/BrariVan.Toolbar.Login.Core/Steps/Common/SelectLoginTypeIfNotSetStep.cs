/*
 * Routes to the step for a specific login type when the context already names one, and to
 * interactive login type selection otherwise; the decision is made at once from the context.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class SelectLoginTypeIfNotSetStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<SelectLoginTypeIfNotSetStep>();

        public SelectLoginTypeIfNotSetStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            Log.Info($"AuthenticationContext.LoginType: {AuthenticationContext.LoginType?.ToString() ?? "not set"}");

            if (AuthenticationContext.LoginType != null)
            {
                switch (AuthenticationContext.LoginType.Value)
                {
                    // Password goes straight to the password prompt only when
                    // RequiredAuthentication is Any; any other value, including null, falls back
                    // to selection. Example: LoginType Password with RequiredAuthentication null
                    // yields SelectLoginTypeStep.
                    case LoginType.Password:

                        return Task.FromResult(
                            AuthenticationContext.RequiredAuthentication == RequiredAuthentication.Any
                                ? (Step)_stepFactory.CreatePasswordPromptStep(AuthenticationContext)
                                : _stepFactory.CreateSelectLoginTypeStep(AuthenticationContext));

                    // A preset AzureMFA type still goes through selection rather than straight to
                    // an Azure MFA step.
                    case LoginType.AzureMFA:
                        return Task.FromResult((Step)_stepFactory.CreateSelectLoginTypeStep(AuthenticationContext));

                    case LoginType.NorteNo:
                        return Task.FromResult((Step)_stepFactory.CreateNortenoStep(AuthenticationContext));

                    case LoginType.Digipass:
                        return Task.FromResult((Step)_stepFactory.CreateDigipassStep(AuthenticationContext));
                }
            }
            // Reached when no login type is set or when the value matches none of the cases above.
            return Task.FromResult((Step)_stepFactory.CreateSelectLoginTypeStep(AuthenticationContext));
        }
    }
}
