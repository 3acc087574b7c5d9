using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// Extra login for an app that needs another account or a stronger login than the primary
    /// session; written from its callers (064 SecondaryLoginService, 095 login items).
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
