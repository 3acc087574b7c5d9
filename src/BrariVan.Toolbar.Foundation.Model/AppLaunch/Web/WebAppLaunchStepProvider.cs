using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// A web app in its own browser window takes the same web launch steps (checks, location,
    /// app market and direct link parameters, environment, exclusive and ADK wrappers, SAML
    /// cookie) as one opened in a Magneto window; the two differ only in their runner.
    /// </summary>
    internal sealed class WebAppLaunchStepProvider : IWebAppLaunchStepProvider
    {
        private readonly IMagnetoWebAppLaunchStepProvider _webLaunchStepProvider;

        public WebAppLaunchStepProvider(IMagnetoWebAppLaunchStepProvider webLaunchStepProvider)
        {
            _webLaunchStepProvider = webLaunchStepProvider;
        }

        public IEnumerable<ILaunchStep> LaunchSteps()
        {
            return _webLaunchStepProvider.LaunchSteps();
        }
    }
}
