/*
 * Picks an accessible location from the startup context and returns the outcome asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services
{
    internal interface ILocationSelectionService
    {
        Task<LocationSelectionResult> SelectAccessibleLocation(ToolbarStartupService.StartupContext startupContext);
    }
}
