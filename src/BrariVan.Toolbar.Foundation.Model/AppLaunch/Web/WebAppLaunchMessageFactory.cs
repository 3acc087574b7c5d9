using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Creates a new message on every call. A web app that names the Magneto bundle it runs in
    /// gets a Magneto web message around its web message; any other opens in its own window.
    /// </summary>
    internal sealed class WebAppLaunchMessageFactory : IWebAppLaunchMessageFactory
    {
        private readonly IMagnetoWebAppLaunchMessageFactory _magnetoWebAppLaunchMessageFactory;

        public WebAppLaunchMessageFactory(IMagnetoWebAppLaunchMessageFactory magnetoWebAppLaunchMessageFactory)
        {
            _magnetoWebAppLaunchMessageFactory = magnetoWebAppLaunchMessageFactory;
        }

        public IWebAppLaunchMessage Create(IWebApp webApp, LaunchParameters launchParameters)
        {
            var webAppLaunchMessage = new WebAppLaunchMessage(webApp, launchParameters);
            var magnetoAppLaunchDetails = webApp.MagnetoAppLaunchDetails;
            if (string.IsNullOrEmpty(magnetoAppLaunchDetails?.BundleAppKey))
            {
                return webAppLaunchMessage;
            }

            return _magnetoWebAppLaunchMessageFactory.Create(webAppLaunchMessage, magnetoAppLaunchDetails, launchParameters);
        }
    }
}
