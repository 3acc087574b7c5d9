/*
 * Asynchronously initialises the current location, with no inputs and no result value.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    public interface IInitialiseCurrentLocation
    {
        Task InitialiseCurrentLocation();
    }
}
