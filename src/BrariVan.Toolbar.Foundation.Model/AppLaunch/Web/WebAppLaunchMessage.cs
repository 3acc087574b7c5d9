using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// The launch message of a web app shown in its own toolbar window; a Magneto web launch wraps
    /// it (MagnetoWebAppLaunchMessage).
    /// </summary>
    internal sealed class WebAppLaunchMessage : LaunchMessage, IWebAppLaunchMessage
    {
        public WebAppLaunchMessage(IWebApp webApp, LaunchParameters parameters)
            : base(webApp, parameters)
        {
            WebApp = webApp;
        }

        public IWebApp WebApp { get; }

        public IWebAppLaunchDetails WebAppDetails => WebApp.WebAppDetails;

        public bool IsMultiConfigApp => WebApp.IsMultiConfigApp;

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
