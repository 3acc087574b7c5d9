using Autofac;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Registers the Internet Explorer foundation services: the WinINet proxy configurator.
    /// </summary>
    public class FoundationInternetExplorerAutofacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<WinInetProxyConfigurator>().As<IWinInetProxyConfigurator>();
        }
    }
}
