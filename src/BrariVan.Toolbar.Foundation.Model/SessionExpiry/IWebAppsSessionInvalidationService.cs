/*
 * Awaitable contract to invalidate web-app sessions and to restore them from a given session.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface IWebAppsSessionInvalidationService
    {
        Task InvalidateSessionForWebAppsSafe();
        Task RestoreSessionForWebAppsSafe(ISession session);
    }
}
