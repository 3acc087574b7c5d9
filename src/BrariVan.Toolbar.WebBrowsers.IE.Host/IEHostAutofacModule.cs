/*
 * Adds the IE host's own registrations and then lets the base toolbar module add the shared ones.
 * The app, browser factory, web browser service and object registrations are single instances.
 * IEBrowser and WebBrowserHostSettings are resolved anew on each request.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal class IEHostAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // IE host specific
            builder.RegisterType<IEHostApp>().SingleInstance();
            // Each resolve reads the app's Settings property at that moment, so the result
            // reflects whatever Run has fetched so far.
            builder.Register(c => c.Resolve<IEHostApp>().Settings)
                   .As<WebBrowserHostSettings>();
            builder.RegisterType<IEBrowser>();
            builder.RegisterType<IEBrowserFactory>().As<IIEBrowserFactory>()
                   .SingleInstance();
            builder.RegisterType<IEWebBrowserService>().As<IWebBrowserService>().SingleInstance();
            // One NoOpObjectsRegistrations object serves both interfaces, because SingleInstance
            // applies to the registration, not to each service it exposes.
            builder.RegisterType<NoOpObjectsRegistrations>()
                   .As<IActiveObjectsInformation>()
                   .As<IObjectRegistrations>()
                   .SingleInstance();
            
            // Called after the host registrations. In Autofac the last registration of a service
            // is the default, so any service the base module also registers would win over the
            // ones above.
            base.Load(builder);
        }
    }
}
