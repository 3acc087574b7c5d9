using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <remarks>
    /// This class ensures Chromium creates a single cache only.
    /// </remarks>
    public interface IWebEngineResourcesCache
    {
        /// <summary>
        /// Call before creating browsers so all of them share the single cache.
        /// </summary>
        Task Initialize();
    }
}
