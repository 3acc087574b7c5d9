using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Caches SAML cookie domains per app key taken from preferences.
    /// </summary>
    public interface IWebAppSamlCookieDomainsFromPreferencesCache
    {
        /// <summary>
        /// This is a constructor, but we are preloading preferences so that there is no need to wait in
        /// <see cref="GetSamlDomains"/> and making it an async operation would cause an unnecessary propagation
        /// of async all the way toward the spot where saml domains are used.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Synchronous lookup that depends on InitializeAsync having finished, since preferences
        /// are loaded there.
        /// </summary>
        List<string> GetSamlDomains(string appKey);
    }
}
