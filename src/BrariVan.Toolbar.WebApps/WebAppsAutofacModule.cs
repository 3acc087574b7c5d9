/*
 * Registers this assembly's web-app services with Autofac after the base toolbar module has made
 * its own registrations. Types marked SingleInstance share one object per container. The rest get
 * Autofac's default of a new object on each resolve.
 */
using Autofac;
using BrariVan.Toolbar.WebApps.Analytic;
using BrariVan.Toolbar.WebApps.Cookies;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess;

namespace BrariVan.Toolbar.WebApps
{
    public class WebAppsAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder
                .RegisterType<CookieChangeListner>()
                .As<ICookieChangeListener>();

            builder
                .RegisterType<WebBrowserCache>()
                .As<IWebBrowserCache>();


            builder.RegisterType<NoOpWebBrowserHostCrashHandler>().As<IWebBrowserHostCrashHandler>().SingleInstance();
            builder.RegisterType<WebBrowserHostLocalLaunchStrategy>().As<IWebBrowserHostLocalLaunchStrategy>();
            builder.RegisterType<WebBrowserHostPackageLaunchStrategy>().As<IWebBrowserHostPackageLaunchStrategy>();
            // SingleInstance applies to the whole registration, so the cache and the factory
            // interfaces resolve to the same repository object.
            builder.RegisterType<WebBrowserAppRepository>()
                .SingleInstance()
                .As<IWebBrowserAppCache>()
                .As<IWebBrowserAppFactory>();

            // As a single instance, the provider's lazily cached flag result lasts for the
            // container's lifetime.
            builder.RegisterType<BrowserAuthenticationSettingsProvider>().As<IBrowserAuthenticationSettingsProvider>().SingleInstance();

            // Likewise, the host cache and the crash reporter resolve to one shared object.
            builder.RegisterType<WebBrowserHostCache>()
                .As<IWebBrowserHostCache>()
                .As<IInternalComponentCrashReporter>()
                .SingleInstance();

            builder.RegisterType<WebAnalyticTracker>().AsSelf().SingleInstance();

            builder.RegisterType<ToolbarDownloadManager>().As<IToolbarDownloadManager>().SingleInstance();
        }
    }
}
