/*
 * Visitor over launchable app kinds, with one Visit overload for each of nine app interfaces.
 * Overloads are chosen by static type. IDesktopShellBundleApp has no overload of its own, so a
 * value typed as one binds to the IDotNetApp overload. Adding an app kind means adding an overload
 * here, which every visitor implementation must then provide.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public interface ILaunchableVisitor
    {
        void Visit(IWebApp webApp);
        void Visit(IDotNetApp webApp);
        void Visit(IElectronApp electronApp);
        void Visit(IJavaApp javaApp);
        void Visit(IExeApp exeApp);
        void Visit(IDesktopShellApp desktopShellApp);
        void Visit(IPackagedJavaApp packagedJavaApp);
        void Visit(IMagnetoApp magnetoApp);
        void Visit(IMagnetoBundleApp magnetoBundleApp);
    }
}
