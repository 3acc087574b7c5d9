using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using System.Threading.Tasks;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    public interface IIconService
    {
        /// <summary>
        /// Returns the icon image for the given app.
        /// </summary>
        AppImageViewModel GetAppImage(int appId);

        /// <summary>
        /// The icon for application details screen is actually a screenshot of the application
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        Task<ImageSource?> GetAppScreenshot(int appId);
    }
}
