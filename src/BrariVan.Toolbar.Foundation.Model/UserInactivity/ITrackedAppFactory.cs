/*
 * Internal factory that creates an ITrackedApp for a given launchable.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    internal interface ITrackedAppFactory
    {
        ITrackedApp Create(ILaunchable app);
    }
}
