/*
 * A running Magneto application that keeps its launch message and the bundle that hosts it.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    public interface IMagnetoRunningApplication : IRunningApplication
    {
        IMagnetoAppLaunchMessage MagnetoAppLaunchMessage { get; }

        IMagnetoBundleRunningApplication Bundle { get; }

        /// <summary>
        /// Receives the closing reason when this application's entry point is closed.
        /// </summary>
        void OnEntryPointClosed(AppClosingReason appClosingReason);
    }
}
