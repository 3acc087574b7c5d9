using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    /// <summary>
    /// Creates browser callback handlers per browser engine.
    /// </summary>
    public interface IWebBrowserHostCallbackHandlerFactory
    {
        /// <summary>
        /// Creates the implementation of IWebBrowserHostCallback for the given browser engine
        /// </summary>
        /// <param name="browserEngineDescriptor"></param>
        /// <returns></returns>
        Task<IWebBrowserHostCallback> Create(BrowserEngineDescriptor browserEngineDescriptor);
    }
}
