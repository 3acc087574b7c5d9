/*
 * Builds a MagnetoWebRunningApp for a launch message and its running bundle. Each call creates a
 * fresh MagnetoWebAdapter that targets the Magneto host address read at that moment and shares the
 * running application repository. The returned app still needs Initialize with its browser before
 * it is used.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal sealed class MagnetoWebRunningAppFactory : IMagnetoWebRunningAppFactory
    {
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IMagnetoWebHostAddresses _magnetoWebHostAddresses;
        private readonly IToolbarContext _toolbarContext;

        public MagnetoWebRunningAppFactory(IRunningApplicationRepository runningApplicationRepository, IMagnetoWebHostAddresses magnetoWebHostAddresses, IToolbarContext toolbarContext)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _magnetoWebHostAddresses = magnetoWebHostAddresses;
            _toolbarContext = toolbarContext;
        }

        public IMagnetoWebRunningApp Create(IMagnetoWebAppLaunchMessage launchMessage, IMagnetoBundleRunningApplication runningWebBundle)
        {
            // The host address is fetched on every Create, so an app uses the address that is
            // current at launch time and does not pick up later changes.
            return new MagnetoWebRunningApp(new MagnetoWebAdapter(_magnetoWebHostAddresses.GetMagnetoHostAddress(), _runningApplicationRepository), launchMessage, runningWebBundle, _toolbarContext);
        }
    }
}
