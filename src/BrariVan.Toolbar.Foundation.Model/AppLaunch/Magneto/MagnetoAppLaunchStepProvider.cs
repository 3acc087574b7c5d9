using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Launch steps of a Magneto entry point: the checks every app passes. Its bundle is launched
    /// by the runner as an app of its own, with the packaged-app steps, so nothing of the process
    /// (parameters, environment, startup token) is prepared here. A new step instance is made on
    /// each enumeration.
    /// </summary>
    internal sealed class MagnetoAppLaunchStepProvider : IMagnetoAppLaunchStepProvider
    {
        private readonly Func<ICheckSystemRequirementsLaunchStep> _checkSystemRequirementsFactory;
        private readonly Func<ICheckWebSsoLessModeStep> _checkWebSsoLessModeStepFactory;
        private readonly Func<IMeetAuthenticationRequirementsStep> _meetAuthenticationRequirementsStepFactory;
        private readonly Func<ICheckTermsLaunchStep> _checkTermsStepFactory;

        public MagnetoAppLaunchStepProvider(
            Func<ICheckSystemRequirementsLaunchStep> checkSystemRequirementsFactory,
            Func<ICheckWebSsoLessModeStep> checkWebSsoLessModeStepFactory,
            Func<IMeetAuthenticationRequirementsStep> meetAuthenticationRequirementsStepFactory,
            Func<ICheckTermsLaunchStep> checkTermsStepFactory)
        {
            _checkSystemRequirementsFactory = checkSystemRequirementsFactory;
            _checkWebSsoLessModeStepFactory = checkWebSsoLessModeStepFactory;
            _meetAuthenticationRequirementsStepFactory = meetAuthenticationRequirementsStepFactory;
            _checkTermsStepFactory = checkTermsStepFactory;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            yield return _checkSystemRequirementsFactory();
            yield return _checkWebSsoLessModeStepFactory();
            yield return _meetAuthenticationRequirementsStepFactory();
            yield return _checkTermsStepFactory();
        }
    }
}
