/*
 * Creates a Magneto web running app from its launch message and the running bundle that hosts it.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal interface IMagnetoWebRunningAppFactory
    {
        IMagnetoWebRunningApp Create(IMagnetoWebAppLaunchMessage launchMessage, IMagnetoBundleRunningApplication runningWebBundle);
    }
}
