/*
 * Shape shared by app status events: it exposes the launch message of the application whose status
 * changed.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages
{
    public interface IAppStatusChangedEventMessage
    {
        ILaunchMessage LaunchMessage { get; }
    }
}
