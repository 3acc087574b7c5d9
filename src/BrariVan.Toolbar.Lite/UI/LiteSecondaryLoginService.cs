/*
 * Fills the secondary login contract for Lite without ever creating a session. One variant throws
 * and the other returns null, so callers choose between handling an exception and checking for a
 * null result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite has no secondary login: Login refuses and LoginSafe answers null.
    /// </summary>
    internal sealed class LiteSecondaryLoginService : ISecondaryLoginService
    {
        private static readonly ILog Log = LogManager.GetLogger<LiteSecondaryLoginService>();

        /// <summary>
        /// Holds an empty handler from the start, so the invocation list is never null when the
        /// event is raised.
        /// </summary>
        public event Action<ISession> Authorized = session => { };

        public Task<ISession> Login(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException("Secondary login is not available in NG Lite");
        }

        public Task<ISession> LoginSafe(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default)
        {
            // The result is a completed task holding null, so callers must check the session
            // rather than catch an exception.
            Log.Warn("Secondary login can't be executed from NG Lite");
            return Task.FromResult<ISession>(null);
        }
    }
}
