/*
 * Supplies the ordered launch sequence for a desktop shell bundle as five steps, each produced by
 * an injected factory delegate. The constructor rejects a null factory and stores the rest, and
 * LaunchSteps invokes them in a fixed order: system requirements, WebSsoLess mode, authentication
 * requirements, terms, then the bundle launch step. Because the class implements both provider
 * interfaces, callers through either one get the same sequence.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Supplies the pre-launch checks in a fixed order, ending with the bundle launch.
    /// </summary>
    internal sealed class DesktopShellAppLaunchStepProvider:
        IDesktopShellAppLaunchStepProvider, ILaunchStepProvider
    {
        /// <summary>
        /// These delegates are invoked only from LaunchSteps, and the yield order there, not the
        /// field order here, decides the launch order.
        /// </summary>
        private readonly Func<ICheckSystemRequirementsLaunchStep> _checkSystemRequirementsFactory;
        private readonly Func<ICheckWebSsoLessModeStep> _checkWebSsoLessModeStepFactory;
        private readonly Func<IMeetAuthenticationRequirementsStep> _meetAuthenticationRequirementsStepFactory;
        private readonly Func<ICheckTermsLaunchStep> _checkTermsStepFactory;
        private readonly Func<IDesktopShellLaunchBundleStep> _launchBundleStepFactory;

        public DesktopShellAppLaunchStepProvider(Func<ICheckSystemRequirementsLaunchStep> checkSystemRequirementsFactory, Func<ICheckWebSsoLessModeStep> checkWebSsoLessModeStepFactory, Func<IMeetAuthenticationRequirementsStep> meetAuthenticationRequirementsStepFactory, Func<ICheckTermsLaunchStep> checkTermsStepFactory, Func<IDesktopShellLaunchBundleStep> launchBundleStepFactory)
        {
            // All five factories are checked up front, so a missing one fails at construction
            // rather than partway through a launch.
            if (checkSystemRequirementsFactory is null)
            {
                // The nameof argument puts the missing factory's parameter name in the exception,
                // so the absent registration can be identified.
                throw new ArgumentNullException(nameof(checkSystemRequirementsFactory));
            }

            if (checkWebSsoLessModeStepFactory is null)
            {
                throw new ArgumentNullException(nameof(checkWebSsoLessModeStepFactory));
            }

            if (meetAuthenticationRequirementsStepFactory is null)
            {
                throw new ArgumentNullException(nameof(meetAuthenticationRequirementsStepFactory));
            }

            if (checkTermsStepFactory is null)
            {
                throw new ArgumentNullException(nameof(checkTermsStepFactory));
            }

            if (launchBundleStepFactory is null)
            {
                throw new ArgumentNullException(nameof(launchBundleStepFactory));
            }

            _checkSystemRequirementsFactory = checkSystemRequirementsFactory;
            _checkWebSsoLessModeStepFactory = checkWebSsoLessModeStepFactory;
            _meetAuthenticationRequirementsStepFactory = meetAuthenticationRequirementsStepFactory;
            _checkTermsStepFactory = checkTermsStepFactory;
            _launchBundleStepFactory = launchBundleStepFactory;
        }

        /// <summary>
        /// Iterated lazily, so each step is created only when the caller reaches it. Each
        /// enumeration creates new step instances.
        /// </summary>
        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            // If a caller stops enumerating early, for example after the first check fails, the
            // later factories are never called, so the bundle launch step is never created.
            yield return _checkSystemRequirementsFactory();
            yield return _checkWebSsoLessModeStepFactory();
            yield return _meetAuthenticationRequirementsStepFactory();
            yield return _checkTermsStepFactory();
            // The bundle launch step comes last, so it is reached only after all four checks have
            // been yielded.
            yield return _launchBundleStepFactory();
        }
    }
}
