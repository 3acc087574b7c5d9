/*
 * Holds one asynchronous boolean query, IsElectronNotifierEnabled, and callers must await the task
 * to get the answer.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AlertsIntegration
{
    public interface IAlertsPermissionService
    {
        Task<bool> IsElectronNotifierEnabled();
    }
}
