/*
 * A Magneto running app that is also a running web app, bound to its browser app through
 * Initialize.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    public interface IMagnetoWebRunningApp : IMagnetoRunningApplication, IRunningWebApplication
    {
        void Initialize(IWebBrowserApp webBrowserApp);

        IWebBrowserApp WebBrowserApp { get; }
    }
}
