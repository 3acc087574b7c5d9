/*
 * Returns an application runner for a given launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IApplicationRunnerFactory
    {
        IApplicationRunner Create(ILaunchMessage launchMessage);
    }
}
