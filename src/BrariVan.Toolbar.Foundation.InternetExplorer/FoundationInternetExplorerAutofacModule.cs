using Autofac;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// The Internet Explorer part's module: the WinINet proxy configurator, and the by-name
    /// registrations of the base module. The browser host and the WinINet option helper are used
    /// directly (ComWebBrowser.Create, InternetOptionHelper).
    /// </summary>
    public class FoundationInternetExplorerAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<WinInetProxyConfigurator>().As<IWinInetProxyConfigurator>();
            base.Load(builder);
        }
    }
}
