/*
 * Supplies the ordered launch steps for an executable app. Each step comes from a factory delegate
 * handed to the constructor. The delegates are only invoked while the sequence is being
 * enumerated, so every enumeration calls them again, in a fixed order. The constructor rejects any
 * missing factory up front, so LaunchSteps never meets a null delegate.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    using System;
    using System.Collections.Generic;
    using Applications.Contracts;

    internal sealed class ExeAppLaunchStepProvider : IExeAppLaunchStepProvider
    {
        /// <summary>
        /// Each field holds a factory rather than a step, so a step is obtained only when
        /// LaunchSteps reaches it.
        /// </summary>
        private readonly Func<ICheckSystemRequirementsLaunchStep> _checkSystemRequirementsFactory;
        private readonly Func<ICheckWebSsoLessModeStep> _checkWebSsoLessModeStepFactory;
        private readonly Func<IMeetAuthenticationRequirementsStep> _meetAuthenticationRequirementsStepFactory;
        private readonly Func<ICheckTermsLaunchStep> _checkTermsStepFactory;
        private readonly Func<ICreateLaunchParametersLaunchStep> _createLaunchParametersStepFactory;
        private readonly Func<ICreateStartupTokenLaunchStep> _createStartupTokenLaunchStepFactory;
        private readonly Func<IPopulateEnvironmentVariablesLaunchStep> _populateEnvironmentVariablesLaunchStepFactory;

        public ExeAppLaunchStepProvider(Func<ICheckSystemRequirementsLaunchStep> checkSystemRequirementsFactory,
                                        Func<ICheckWebSsoLessModeStep> checkWebSsoLessModeStepFactory,
                                        Func<IMeetAuthenticationRequirementsStep> meetAuthenticationRequirementsStepFactory,
                                        Func<ICheckTermsLaunchStep> checkTermsStepFactory,
                                        Func<ICreateLaunchParametersLaunchStep> createLaunchParametersStepFactory,
                                        Func<ICreateStartupTokenLaunchStep> createStartupTokenLaunchStepFactory,
                                        Func<IPopulateEnvironmentVariablesLaunchStep> populateEnvironmentVariablesLaunchStepFactory)
        {
            // Each null check throws ArgumentNullException naming the parameter, so a bad
            // registration fails at construction rather than partway through a launch.
            if (checkSystemRequirementsFactory == null)
            {
                throw new ArgumentNullException("checkSystemRequirementsFactory");
            }

            if (checkWebSsoLessModeStepFactory == null)
            {
                throw new ArgumentNullException("checkWebSsoLessModeStepFactory");
            }

            if (meetAuthenticationRequirementsStepFactory == null)
            {
                throw new ArgumentNullException("meetAuthenticationRequirementsStepFactory");
            }

            if (checkTermsStepFactory == null)
            {
                throw new ArgumentNullException("checkTermsStepFactory");
            }

            if (createLaunchParametersStepFactory == null)
            {
                throw new ArgumentNullException("createLaunchParametersStepFactory");
            }

            if (createStartupTokenLaunchStepFactory == null)
            {
                throw new ArgumentNullException("createStartupTokenLaunchStepFactory");
            }

            if (populateEnvironmentVariablesLaunchStepFactory == null)
            {
                throw new ArgumentNullException("populateEnvironmentVariablesLaunchStepFactory");
            }

            _checkSystemRequirementsFactory = checkSystemRequirementsFactory;
            _checkWebSsoLessModeStepFactory = checkWebSsoLessModeStepFactory;
            _meetAuthenticationRequirementsStepFactory = meetAuthenticationRequirementsStepFactory;
            _checkTermsStepFactory = checkTermsStepFactory;
            _createLaunchParametersStepFactory = createLaunchParametersStepFactory;
            _createStartupTokenLaunchStepFactory = createStartupTokenLaunchStepFactory;
            _populateEnvironmentVariablesLaunchStepFactory = populateEnvironmentVariablesLaunchStepFactory;
        }

        /// <summary>
        /// This is an iterator: nothing runs until enumeration, and each MoveNext invokes exactly
        /// one factory. A caller that stops after the first two steps never invokes the other five
        /// factories, and enumerating twice calls every factory again.
        /// </summary>
        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            // The system requirements check and the CheckWebSsoLessMode step come first, ahead of
            // authentication and terms.
            yield return _checkSystemRequirementsFactory();
            yield return _checkWebSsoLessModeStepFactory();
            yield return _meetAuthenticationRequirementsStepFactory();
            yield return _checkTermsStepFactory();
            yield return _createLaunchParametersStepFactory();
            // This order differs from the constructor's parameter order. Environment variables are
            // populated after launch parameters are created, and the startup token step comes
            // last. Callers receive the steps in exactly this sequence, so new steps must be
            // placed deliberately.
            yield return _populateEnvironmentVariablesLaunchStepFactory();
            yield return _createStartupTokenLaunchStepFactory();
        }
    }
}
