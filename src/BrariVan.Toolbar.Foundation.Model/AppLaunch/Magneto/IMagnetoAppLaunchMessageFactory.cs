/*
 * Builds a Magneto launch message from a Magneto app and its launch parameters.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    internal interface IMagnetoAppLaunchMessageFactory
    {
        IMagnetoAppLaunchMessage Create(IMagnetoApp app, LaunchParameters launchParameters);
    }
}
