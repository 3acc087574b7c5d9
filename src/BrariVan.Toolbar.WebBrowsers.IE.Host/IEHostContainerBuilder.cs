/*
 * Builds the host's Autofac container by registering modules in a fixed order. From the
 * out-of-process config, only the callback address is used here, and it goes to the common web
 * browser module. The order matters because Autofac resolves a service to the last registration
 * made for it.
 */
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.Foundation.InternetExplorer;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal class IEHostContainerBuilder
    {
        private static readonly ILog Log = LogManager.GetLogger<IEHostContainerBuilder>();

        public IContainer Build(OutProcServiceHostConfig serviceHostConfig)
        {
            Log.InfoFormat("Building container");

            var builder = new ContainerBuilder();
            // The foundation module is given this host's own assembly.
            builder.RegisterModule(new FoundationAutofacModule_Standard(Assembly.GetAssembly(typeof(IEHostContainerBuilder)), null));
            builder.RegisterModule(new FoundationAutofacModule_Framework());
            // The foundation module's location and app-user-model-id providers read the command line:
            // the host's own, as the Toolbar and Lite register theirs.
            builder.RegisterInstance(new BrariVan.Toolbar.Foundation.Configuration.CommandLineArguments()).As<BrariVan.Toolbar.Foundation.Configuration.ICommandLineArguments>();
            builder.RegisterModule<OutProcServicesAutofacModule>();
            // Only CallbackAddress is read from the config here; Run uses the rest of it later,
            // when the service host is opened.
            builder.RegisterModule(new WebBrowserCommonAutofacModule(serviceHostConfig.CallbackAddress));
            builder.RegisterModule<IEHostAutofacModule>();
            // Registered last, so for any service it shares with an earlier module, its
            // registration is the one resolved.
            builder.RegisterModule(new FoundationInternetExplorerAutofacModule());

            var container = builder.Build();


            Log.TraceFormat("Done building container");
            return container;
        }
    }
}
