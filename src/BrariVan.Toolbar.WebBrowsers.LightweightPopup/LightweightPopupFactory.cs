/*
 * Creates the window for a lightweight popup browser by passing the browser to the injected UI
 * component factory and returning that factory's asynchronous result unchanged.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public class LightweightPopupFactory : ILightweightPopupFactory
    {
        private readonly IUiFactory<IUiComponent, ILightweightPopupBrowser> _popupUiComponentFactory;

        public LightweightPopupFactory(IUiFactory<IUiComponent, ILightweightPopupBrowser> popupUiComponentFactory)
        {
            _popupUiComponentFactory = popupUiComponentFactory;
        }

        public Task<IUiComponent> CreateWindow(ILightweightPopupBrowser popupBrowser)
        {
            return _popupUiComponentFactory.CreateAsync(popupBrowser);
        }
    }
}
