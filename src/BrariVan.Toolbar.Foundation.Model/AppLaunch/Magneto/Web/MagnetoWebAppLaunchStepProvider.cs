/*
 * Builds the ordered sequence of launch steps for a web app of this kind. Each step type comes
 * from its own factory delegate passed to the constructor, and the constructor rejects any missing
 * delegate, so enumeration never meets a null one. LaunchSteps is a lazy iterator: no step is
 * created until a caller enumerates it, and each step is produced by calling its factory at the
 * moment it is reached. Enumerating again calls every factory again. The order in which steps are
 * yielded is what matters, not the order of the fields or the constructor parameters.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Holds only factory delegates and no step instances, so one provider can hand out steps for
    /// every launch without keeping any of them.
    /// </summary>
    internal sealed class MagnetoWebAppLaunchStepProvider : IMagnetoWebAppLaunchStepProvider
    {
        /// <summary>
        /// Each delegate creates one step; whether it returns a new or a shared instance depends on
        /// what the caller supplied.
        /// </summary>
        private readonly Func<ICheckSystemRequirementsLaunchStep> _checkSystemRequirementsFactory;
        private readonly Func<ICheckWebSsoLessModeStep> _checkWebSsoLessModeStepFactory;
        private readonly Func<IMeetAuthenticationRequirementsStep> _meetAuthenticationRequirementsStepFactory;
        private readonly Func<ICheckTermsLaunchStep> _checkTermsStepFactory;
        private readonly Func<IAddAdkWrapperLaunchStep> _addAdkWrapperLaunchStepFactory;
        private readonly Func<IApplyDirectLinkWebAppParamsStep> _applyWebAppsParamsStepFactory;
        private readonly Func<ICheckActiveLocationLaunchStep> _checkActiveLocationStepFactory;
        private readonly Func<IAppMarketQueryStringParametersLaunchStep> _appMarketQueryStringStepFactory;
        private readonly Func<IPopulateEnvironmentVariablesLaunchStep> _populateEnvironmentVariablesLaunchStepFactory;
        private readonly Func<IExclusiveLaunchWrapperLaunchStep> _exclusiveLaunchWrapperLaunchStepFactory;
        private readonly Func<IInitializeSamlCookieLaunchStep> _initializeSamlCookieLaunchStepFactory;

        public MagnetoWebAppLaunchStepProvider(
            Func<ICheckSystemRequirementsLaunchStep> checkSystemRequirementsFactory,
            Func<ICheckWebSsoLessModeStep> checkWebSsoLessModeStepFactory,
            Func<IMeetAuthenticationRequirementsStep> meetAuthenticationRequirementsStepFactory,
            Func<ICheckTermsLaunchStep> checkTermsStepFactory,
            Func<IAddAdkWrapperLaunchStep> addAdkWrapperLaunchStepFactory,
            Func<IApplyDirectLinkWebAppParamsStep> applyWebAppsParamsStepFactory,
            Func<ICheckActiveLocationLaunchStep> checkActiveLocationStepFactory,
            Func<IAppMarketQueryStringParametersLaunchStep> appMarketQueryStringStepFactory,
            Func<IPopulateEnvironmentVariablesLaunchStep> populateEnvironmentVariablesLaunchStepFactory,
            Func<IExclusiveLaunchWrapperLaunchStep> exclusiveLaunchWrapperLaunchStepFactory,
            Func<IInitializeSamlCookieLaunchStep> initializeSamlCookieLaunchStepFactory)
        {
            // Every delegate is checked up front, so a null fails at construction with the
            // parameter's name instead of as a NullReferenceException partway through an
            // enumeration.
            if (checkSystemRequirementsFactory == null)
                throw new ArgumentNullException(nameof(checkSystemRequirementsFactory));
            if (checkWebSsoLessModeStepFactory == null)
                throw new ArgumentNullException(nameof(checkWebSsoLessModeStepFactory));
            if (meetAuthenticationRequirementsStepFactory == null)
                throw new ArgumentNullException(nameof(meetAuthenticationRequirementsStepFactory));
            if (checkTermsStepFactory == null)
                throw new ArgumentNullException(nameof(checkTermsStepFactory));
            if (addAdkWrapperLaunchStepFactory == null)
                throw new ArgumentNullException(nameof(addAdkWrapperLaunchStepFactory));
            if (applyWebAppsParamsStepFactory == null)
                throw new ArgumentNullException(nameof(applyWebAppsParamsStepFactory));
            if (checkActiveLocationStepFactory == null)
                throw new ArgumentNullException(nameof(checkActiveLocationStepFactory));
            if (appMarketQueryStringStepFactory == null)
                throw new ArgumentNullException(nameof(appMarketQueryStringStepFactory));
            if (populateEnvironmentVariablesLaunchStepFactory == null)
                throw new ArgumentNullException(nameof(populateEnvironmentVariablesLaunchStepFactory));
            if (exclusiveLaunchWrapperLaunchStepFactory == null)
                throw new ArgumentNullException(nameof(exclusiveLaunchWrapperLaunchStepFactory));
            if (initializeSamlCookieLaunchStepFactory == null)
                throw new ArgumentNullException(nameof(initializeSamlCookieLaunchStepFactory));
            
            _checkSystemRequirementsFactory = checkSystemRequirementsFactory;
            _checkWebSsoLessModeStepFactory = checkWebSsoLessModeStepFactory;
            _meetAuthenticationRequirementsStepFactory = meetAuthenticationRequirementsStepFactory;
            _checkTermsStepFactory = checkTermsStepFactory;
            _addAdkWrapperLaunchStepFactory = addAdkWrapperLaunchStepFactory;
            _applyWebAppsParamsStepFactory = applyWebAppsParamsStepFactory;
            _checkActiveLocationStepFactory = checkActiveLocationStepFactory;
            _appMarketQueryStringStepFactory = appMarketQueryStringStepFactory;
            _populateEnvironmentVariablesLaunchStepFactory = populateEnvironmentVariablesLaunchStepFactory;
            _exclusiveLaunchWrapperLaunchStepFactory = exclusiveLaunchWrapperLaunchStepFactory;
            _initializeSamlCookieLaunchStepFactory = initializeSamlCookieLaunchStepFactory;
        }

        /// <summary>
        /// Yields eleven steps in a fixed order that differs from the constructor's: system
        /// requirements, SSO-less mode, authentication and terms come first. Then come active
        /// location, the query string and direct-link parameters, and environment variables. The
        /// exclusive-launch wrapper, ADK wrapper and SAML cookie steps come last. Because of yield
        /// return, a consumer that stops early never creates the later steps. An exception thrown
        /// by a factory surfaces during enumeration, not when this method is called.
        /// </summary>
        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            // A step's factory runs only when the enumerator moves to it, so reordering these
            // lines reorders the launch.
            yield return _checkSystemRequirementsFactory();
            yield return _checkWebSsoLessModeStepFactory();
            yield return _meetAuthenticationRequirementsStepFactory();
            yield return _checkTermsStepFactory();
            yield return _checkActiveLocationStepFactory();
            yield return _appMarketQueryStringStepFactory();
            yield return _applyWebAppsParamsStepFactory();
            yield return _populateEnvironmentVariablesLaunchStepFactory();
            yield return _exclusiveLaunchWrapperLaunchStepFactory();
            yield return _addAdkWrapperLaunchStepFactory();
            yield return _initializeSamlCookieLaunchStepFactory();
        }
    }
}
