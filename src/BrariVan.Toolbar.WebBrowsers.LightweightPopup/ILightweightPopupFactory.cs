/*
 * Asynchronously creates the UI component that hosts the window for a given popup browser.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public interface ILightweightPopupFactory
    {
        Task<IUiComponent> CreateWindow(ILightweightPopupBrowser popupBrowser);
    }
}
