/*
 * Returns a launch step provider for a given launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ILaunchStepProviderFactory
    {
        ILaunchStepProvider Create(ILaunchMessage launchMessage);
    }
}
