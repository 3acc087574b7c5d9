/*
 * Gathers the stored layouts of a window component and its content component from the UI
 * repository and combines them into one RemoteAreaLayout. Both repository lookups must succeed at
 * once, before any waiting. The layout object is built on the background task factory once both
 * layout tasks have completed.
 */
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class RemoteWindowLayoutProvider : IRemoteWindowLayoutProvider
    {
        #region Fields

        private readonly IUiRepository _uiRepository;
        private readonly Container<string> _appInstanceId;
        private readonly TaskFactory _backgroundTaskFactory;

        #endregion Fields

        #region Constructors

        public RemoteWindowLayoutProvider(IUiRepository uiRepository, Container<string> appInstanceId, TaskFactory backgroundTaskFactory)
        {
            _uiRepository = uiRepository;
            _appInstanceId = appInstanceId;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        #endregion Constructors

        #region Interface Implementations

        #region IRemoteWindowLayoutProvider

        public Task<RemoteAreaLayout> GetRemoteAreaLayout(UiKey areaId, UiKey windowComponentKey, UiKey contentComponentKey)
        {
            // If either component has no layout entry, Guard.IsTrue throws synchronously instead
            // of returning a faulted task.
            Guard.IsTrue(_uiRepository.TryGetComponentLayoutAsync(windowComponentKey, out var wndComponentLayoutTask));
            Guard.IsTrue(_uiRepository.TryGetComponentLayoutAsync(contentComponentKey, out var contentComponentLayoutTask));
            // ContinueWhenAll also runs after a faulted input; reading Result then rethrows, so
            // the returned task faults as well.
            return _backgroundTaskFactory.ContinueWhenAll(wndComponentLayoutTask, contentComponentLayoutTask, (w, c) => new RemoteAreaLayout(areaId, w.Result, c.Result, _appInstanceId));
        }

        #endregion IRemoteWindowLayoutProvider

        #endregion Interface Implementations
    }
}
