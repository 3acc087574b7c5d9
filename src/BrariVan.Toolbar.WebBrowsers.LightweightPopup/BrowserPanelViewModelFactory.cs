/*
 * Builds the view model for a lightweight popup browser panel: each Create call returns a new
 * LightweightPopupViewModel that pairs the given view controller and popup browser with the UI
 * repository and UI task scheduler given once to the constructor.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using BrariVan.Common;
using GarlaTro.UI.Modularity;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public class BrowserPanelViewModelFactory : IFactory<IViewController, ILightweightPopupBrowser, IBrowserPanelViewModel>
    {
        private readonly IUiRepository _uiRepository;
        private readonly TaskScheduler _uiScheduler;

        public BrowserPanelViewModelFactory(IUiRepository uiRepository, TaskScheduler uiScheduler)
        {
            _uiRepository = uiRepository;
            _uiScheduler = uiScheduler;
        }

        public IBrowserPanelViewModel Create(IViewController viewController, ILightweightPopupBrowser popupBrowser)
        {
            return new LightweightPopupViewModel(popupBrowser, viewController, _uiRepository, _uiScheduler);
        }
    }
}
