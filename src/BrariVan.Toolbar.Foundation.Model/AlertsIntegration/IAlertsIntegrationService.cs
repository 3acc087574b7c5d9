/*
 * Exposes one alerts source, through the ElectronNotifier property, as an IAlertsApplication.
 */
namespace BrariVan.Toolbar.Foundation.Model.AlertsIntegration
{
    public interface IAlertsIntegrationService
    {
        IAlertsApplication ElectronNotifier { get; }
    }
}
