/*
 * Creates MagnetoBundleRunningApplication instances for bundle launch messages, passing each one
 * the apps cache, launch service and inner-layout formatter this factory was constructed with.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal class MagnetoBundleRunningApplicationFactory : IMagnetoBundleRunningApplicationFactory
    {
        private readonly IAppsCache _appsCache;
        private readonly ILaunchService _launchService;
        private readonly IMagnetoViewInnerLayoutFormatter _innerLayoutFormatter;

        public MagnetoBundleRunningApplicationFactory(
            IAppsCache appsCache,
            ILaunchService launchService,
            IMagnetoViewInnerLayoutFormatter innerLayoutFormatter)
        {
            _appsCache = appsCache;
            _launchService = launchService;
            _innerLayoutFormatter = innerLayoutFormatter;
        }

        /// <summary>
        /// Each call returns a new object that still needs Initialize with its process and
        /// ambassador channels before its entry-point members can work.
        /// </summary>
        public IMagnetoBundleRunningApplication Create(IMagnetoBundleAppLaunchMessage bundleAppLaunchMessage)
        {
            return new MagnetoBundleRunningApplication(bundleAppLaunchMessage, _appsCache, _launchService, _innerLayoutFormatter);
        }
    }
}
