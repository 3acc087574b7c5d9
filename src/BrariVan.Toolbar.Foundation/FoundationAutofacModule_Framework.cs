/*
 * Registers the Windows-specific implementations of event log export, compression, web proxy
 * creation, .NET Framework detection and Citrix access with Autofac, so resolving each interface
 * yields the concrete type paired with it here.
 */
using Autofac;
using BrariVan.Toolbar.Foundation.Citrix;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.DotNetFrameworkDetection;
using BrariVan.Toolbar.Foundation.EventLog;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation
{
    public class FoundationAutofacModule_Framework : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // If the base module registers any of these interfaces too, the registrations below
            // come later, and Autofac resolves the last one by default.
            base.Load(builder);
            builder.RegisterType<EventLogExporter>().As<IEventLogExporter>();
            builder.RegisterType<CompressionService_Win>().As<ICompressionService>();
            builder.RegisterType<WebProxyFactory_Win>().As<IWebProxyFactory>();
            builder.RegisterType<DetectDotNetFrameworks>().As<IDetectDotNetFrameworks>();
            builder.RegisterType<CitrixApi>().As<ICitrixApi>();
        }
    }
}
