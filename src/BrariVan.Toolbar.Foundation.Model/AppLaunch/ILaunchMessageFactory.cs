/*
 * Builds a launch message from any launchable and its launch parameters.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ILaunchMessageFactory
    {
        ILaunchMessage Create(ILaunchable launchable, LaunchParameters launchParameters);
    }
}
