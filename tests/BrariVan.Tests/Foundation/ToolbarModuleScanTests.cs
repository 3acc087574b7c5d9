using System.Linq;
using Autofac;
using Autofac.Core;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Http;
using BrariVan.Toolbar.DataAccess.Wcf;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Model;
using BrariVan.Toolbar.Synapse;
using BrariVan.Toolbar.WebApps;
using BrariVan.Toolbar.WebApps.UI;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    /// <summary>
    /// The library's modules, in the order the Toolbar's container builder registers them (less
    /// the foundation UI, login UI and toolbar UI modules, whose registrations need WPF): each
    /// module's scans take its own part's types, though all parts build into one assembly.
    /// </summary>
    public class ToolbarModuleScanTests
    {
        private static IContainer BuildToolbarLibraryContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ModelAutofacModule());
            builder.RegisterModule(new FoundationAutofacModule_Standard(typeof(ToolbarModuleScanTests).Assembly));
            builder.RegisterModule(new FoundationAutofacModule_Framework());
            builder.RegisterModule<SynapseAutofacModule>();
            builder.RegisterModule<DataAccessAutofacModule>();
            builder.RegisterModule<DataAccessHttpAutofacModule>();
            builder.RegisterModule<DataAccessWcfAutofacModule>();
            builder.RegisterModule<DataAccessServiceBoundariesAutofacModule>();
            builder.RegisterModule(new OutProcServicesAutofacModule());
            builder.RegisterModule(new FoundationModelAutofacModule());
            builder.RegisterModule(new FoundationInternetExplorerAutofacModule());
            builder.RegisterModule(new WebAppsAutofacModule());
            builder.RegisterModule(new WebAppsUIAutofacModule());
            builder.RegisterModule(new PlexusBrokerAutofacModule());
            builder.RegisterModule<LoginCoreAutofacModule>();
            return builder.Build();
        }

        // Mission control runs each job once; the startup initialises each application service once.
        [Theory]
        [InlineData(typeof(IJob))]
        [InlineData(typeof(IToolbarApplicationService))]
        public void Each_job_and_application_service_is_registered_once(System.Type serviceType)
        {
            using (var container = BuildToolbarLibraryContainer())
            {
                var components = container.ComponentRegistry.Registrations
                    .Where(r => r.Services.Contains(new TypedService(serviceType)))
                    .GroupBy(r => r.Activator.LimitType)
                    .ToList();

                Assert.NotEmpty(components);
                Assert.All(components, component => Assert.True(component.Count() == 1, component.Key + " is registered " + component.Count() + " times"));
            }
        }

        [Fact]
        public void A_later_module_of_another_part_does_not_override_an_explicit_registration_with_a_scanned_class()
        {
            // The Windows module registers its classes over the ones the foundation's scan took;
            // the model, data access and web app modules loaded after it scan only their own parts.
            using (var container = BuildToolbarLibraryContainer())
            {
                Assert.Equal(typeof(WebProxyFactory_Win), Implementation<IWebProxyFactory>(container));
                Assert.Equal(typeof(CompressionService_Win), Implementation<ICompressionService>(container));
            }
        }

        private static System.Type Implementation<TService>(IContainer container)
        {
            Assert.True(container.ComponentRegistry.TryGetRegistration(new TypedService(typeof(TService)), out var registration));
            return registration.Activator.LimitType;
        }
    }
}
