using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// Extra login for an app that needs another account or a stronger login than the primary
    /// session (implemented by 064's SecondaryLoginService, used by 095's login items).
    /// </summary>
    public interface ISecondaryLoginService
    {
        event Action<ISession> Authorized;

        Task<ISession> Login(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// As Login, but answers null where Login throws.
        /// </summary>
        Task<ISession> LoginSafe(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default);
    }
}
