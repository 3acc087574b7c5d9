/*
 * Immutable set of identifiers for a remote view, built either from a live view's native handle or
 * from a saved RemoteViewModelState. ChangeView yields a copy with a different native handle and
 * carries the identifiers and any original state forward.
 */
using System.AddIn.Contract;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class RemoteViewModelParameter : IRemoteViewModelParameter
    {
        private readonly Container<string> _remoteAppInstanceId;
        private readonly UiKey _remoteWindowCorrelationId;
        private readonly UiKey _remoteViewId;
        private readonly UiKey _remoteAreaId;
        private readonly Container<RemoteViewModelState> _originalState;
        private readonly INativeHandleContract _nativeHandleContract;

        /// <summary>
        /// Used for a live view: OriginalState is left at its default.
        /// </summary>
        public RemoteViewModelParameter(UiKey remoteViewId, UiKey remoteAreaId,
            Container<string> remoteAppInstanceId, UiKey remoteWindowCorrelationId, INativeHandleContract nativeHandleContract)
        {
            _remoteViewId = remoteViewId;
            _remoteAreaId = remoteAreaId;
            _remoteAppInstanceId = remoteAppInstanceId;
            _remoteWindowCorrelationId = remoteWindowCorrelationId;
            _nativeHandleContract = nativeHandleContract;
        }

        /// <summary>
        /// Used when restoring: the state is kept as OriginalState, and ViewNativeHandleContract
        /// stays null until ChangeView supplies a handle.
        /// </summary>
        public RemoteViewModelParameter(RemoteViewModelState state)
        {
            _remoteViewId = state.RemoteViewId;
            _remoteAreaId = state.RemoteAreaId;
            _remoteAppInstanceId = state.RemoteAppInstanceId;
            _remoteWindowCorrelationId = state.RemoteWindowCorrelationId;
            _originalState = new Container<RemoteViewModelState>(state);
        }

        /// <summary>
        /// Takes the correlation id before the app instance id, unlike the public constructor;
        /// ChangeView passes its arguments in this order.
        /// </summary>
        private RemoteViewModelParameter(UiKey remoteViewId, UiKey remoteAreaId,
            UiKey remoteWindowCorrelationId, Container<string> remoteAppInstanceId,
            Container<RemoteViewModelState> originalState,  INativeHandleContract nativeHandleContract)
        {
            _remoteViewId = remoteViewId;
            _remoteAreaId = remoteAreaId;
            _remoteWindowCorrelationId = remoteWindowCorrelationId;
            _remoteAppInstanceId = remoteAppInstanceId;
            _originalState = originalState;
            _nativeHandleContract = nativeHandleContract;
        }

        
        public INativeHandleContract ViewNativeHandleContract => _nativeHandleContract;

        public Container<RemoteViewModelState> OriginalState => _originalState;

        /// <summary>
        /// Returns a new instance instead of changing this one, so holders of the old parameter
        /// keep the old handle.
        /// </summary>
        public IRemoteViewModelParameter ChangeView(INativeHandleContract nativeHandleContract)
        {
            return new RemoteViewModelParameter(RemoteViewId, RemoteAreaId, RemoteWindowCorrelationId, RemoteAppInstanceId, OriginalState, nativeHandleContract);
        }

        public UiKey RemoteAreaId => _remoteAreaId;

        public UiKey RemoteViewId => _remoteViewId;

        public Container<string> RemoteAppInstanceId => _remoteAppInstanceId;

        public UiKey RemoteWindowCorrelationId => _remoteWindowCorrelationId;
    }
}
