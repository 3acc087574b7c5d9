/*
 * Turns a Magneto app and its launch parameters into the launch message that MagnetoAppRunner
 * expects.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Creates a new message on every call.
    /// </summary>
    internal sealed class MagnetoAppLaunchMessageFactory : IMagnetoAppLaunchMessageFactory
    {
        public IMagnetoAppLaunchMessage Create(IMagnetoApp app, LaunchParameters launchParameters)
        {
            // Both arguments go into the message unchanged.
            return new MagnetoAppLaunchMessage(app, launchParameters);
        }
    }
}
