/*
 * Registers the web apps UI services with Autofac after the base module's own registrations: the
 * host crash handler, the folder select dialog provider and the three download view models. Each
 * is a single instance, so every consumer of one of these interfaces shares one object for the
 * container's lifetime.
 */
namespace BrariVan.Toolbar.WebApps.UI
{
    using Autofac;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.WebApps.Download;
    using BrariVan.Toolbar.WebApps.UI.Download.Dialogs;
    using BrariVan.Toolbar.WebApps.UI.Download.ViewModels;

    public class WebAppsUIAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<WebBrowserHostCrashHandler>().As<IWebBrowserHostCrashHandler>().SingleInstance();

            builder.RegisterType<FolderSelectDialogProvider>().As<IFolderSelectDialogProvider>().SingleInstance();
            builder.RegisterType<DownloadPreviewViewModel>().As<IDownloadPreviewer>().SingleInstance();
            builder.RegisterType<DownloadsDisplayViewModel>().As<IDownloadDisplay>().SingleInstance();
            builder.RegisterType<DownloadsViewModel>().As<IDownloadsViewModel>().SingleInstance();
        }
    }
}
