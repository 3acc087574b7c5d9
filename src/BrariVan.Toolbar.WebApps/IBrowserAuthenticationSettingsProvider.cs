using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// Reports whether a given browser engine should authenticate web apps with cookies.
    /// </summary>
    public interface IBrowserAuthenticationSettingsProvider
    {
        /// <summary>
        /// Determines whether cookies authentication method is enabled
        /// </summary>
        Task<bool> IsCookieAuthenticationEnabled(BrowserEngineDescriptor browserEngineDescriptor);
    }
}
