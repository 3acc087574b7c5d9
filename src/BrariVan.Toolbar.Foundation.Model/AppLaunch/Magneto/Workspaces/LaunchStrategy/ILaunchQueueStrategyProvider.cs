/*
 * Supplies the launch queue strategy to use.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    internal interface ILaunchQueueStrategyProvider
    {
        ILaunchQueueStrategy GetStrategy();
    }
}
