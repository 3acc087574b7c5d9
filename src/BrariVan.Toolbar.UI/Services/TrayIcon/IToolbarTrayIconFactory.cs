/*
 * Asynchronously returns a tray icon controller, creating one if needed.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    public interface IToolbarTrayIconFactory
    {
        Task<ITrayIconController> GetOrCreate();
    }
}
