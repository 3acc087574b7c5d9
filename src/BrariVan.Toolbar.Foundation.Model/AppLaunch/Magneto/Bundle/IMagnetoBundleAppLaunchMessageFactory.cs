/*
 * Factory contract that turns a Magneto bundle app and its launch parameters into a bundle launch
 * message.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal interface IMagnetoBundleAppLaunchMessageFactory
    {
        IMagnetoBundleAppLaunchMessage Create(IMagnetoBundleApp app, LaunchParameters launchParameters);
    }
}
