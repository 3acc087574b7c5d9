using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp
{
    /// <summary>
    /// The launch steps of the packaged apps (.NET, Electron, Magneto bundle and packaged Java),
    /// which start their package's process as an exe app does: the same checks, then the
    /// parameters, environment and startup token that the package runners hand to the process. A
    /// new step instance is made on each enumeration.
    /// </summary>
    internal sealed class PackagedAppLaunchStepProvider : IPackagedAppLaunchStepProvider
    {
        private readonly Func<ICheckSystemRequirementsLaunchStep> _checkSystemRequirementsFactory;
        private readonly Func<ICheckWebSsoLessModeStep> _checkWebSsoLessModeStepFactory;
        private readonly Func<IMeetAuthenticationRequirementsStep> _meetAuthenticationRequirementsStepFactory;
        private readonly Func<ICheckTermsLaunchStep> _checkTermsStepFactory;
        private readonly Func<ICreateLaunchParametersLaunchStep> _createLaunchParametersStepFactory;
        private readonly Func<IPopulateEnvironmentVariablesLaunchStep> _populateEnvironmentVariablesLaunchStepFactory;
        private readonly Func<ICreateStartupTokenLaunchStep> _createStartupTokenLaunchStepFactory;

        public PackagedAppLaunchStepProvider(
            Func<ICheckSystemRequirementsLaunchStep> checkSystemRequirementsFactory,
            Func<ICheckWebSsoLessModeStep> checkWebSsoLessModeStepFactory,
            Func<IMeetAuthenticationRequirementsStep> meetAuthenticationRequirementsStepFactory,
            Func<ICheckTermsLaunchStep> checkTermsStepFactory,
            Func<ICreateLaunchParametersLaunchStep> createLaunchParametersStepFactory,
            Func<IPopulateEnvironmentVariablesLaunchStep> populateEnvironmentVariablesLaunchStepFactory,
            Func<ICreateStartupTokenLaunchStep> createStartupTokenLaunchStepFactory)
        {
            _checkSystemRequirementsFactory = checkSystemRequirementsFactory;
            _checkWebSsoLessModeStepFactory = checkWebSsoLessModeStepFactory;
            _meetAuthenticationRequirementsStepFactory = meetAuthenticationRequirementsStepFactory;
            _checkTermsStepFactory = checkTermsStepFactory;
            _createLaunchParametersStepFactory = createLaunchParametersStepFactory;
            _populateEnvironmentVariablesLaunchStepFactory = populateEnvironmentVariablesLaunchStepFactory;
            _createStartupTokenLaunchStepFactory = createStartupTokenLaunchStepFactory;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            yield return _checkSystemRequirementsFactory();
            yield return _checkWebSsoLessModeStepFactory();
            yield return _meetAuthenticationRequirementsStepFactory();
            yield return _checkTermsStepFactory();
            yield return _createLaunchParametersStepFactory();
            yield return _populateEnvironmentVariablesLaunchStepFactory();
            yield return _createStartupTokenLaunchStepFactory();
        }
    }
}
