/*
 * Forwards host-side tab commands to a remote client view through a channel to its native-handle
 * contract service and through optional extension contracts. Shutdown, the closing and close
 * requests, location, activity and the handle go straight through the channel operation provider.
 * The other calls first ask the extensions set for a matching extension. When the remote side
 * lacks that extension, the call logs the remote address at info level and goes no further. Every
 * channel or extension call is given the log context provider.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Logging;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Extensions are looked up again on every call rather than cached, so whatever the set returns
    /// at call time decides whether the remote call is made.
    /// </summary>
    public class RemoteClientServiceFacade : IRemoteClientServiceFacade
    {
        private static readonly ILog Log = LogManager.GetLogger<RemoteClientServiceFacade>();

        /// <summary>
        /// Used here only to put RemoteViewAddress into the info messages written when an extension
        /// is missing.
        /// </summary>
        private readonly RemoteViewRegistrationRequest _registrationRequest;
        /// <summary>
        /// Base contract that needs no lookup; the methods without an extension check call it
        /// directly.
        /// </summary>
        private readonly IChannelOperationProvider<INativeHandleContractService> _hwndViewChannelOperationProvider;
        private readonly IRemoteClientServiceExtensionsSet _extensionsSet;
        /// <summary>
        /// Used only by GetLayout, to turn the remote Begin/End layout pair into a Task.
        /// </summary>
        private readonly TaskFactory _backgroundTaskFactory;
        /// <summary>
        /// Handed to every Do and Get call on the channel provider and on the extensions.
        /// </summary>
        private readonly ILogContextProvider _logContextProvider;

        public RemoteClientServiceFacade(
            RemoteViewRegistrationRequest registrationRequest,
            IChannelOperationProvider<INativeHandleContractService> hwndViewChannelOperationProvider,
            IRemoteClientServiceExtensionsSet extensionsSet,
            ISerializer componentLayoutSerializer,
            ILogContextProvider logContextProvider,
            TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(hwndViewChannelOperationProvider, "hwndViewChannelOperationProvider");
            Guard.ArgumentIsNotNull(extensionsSet, "extensionsSet");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
            Guard.ArgumentIsNotNull(componentLayoutSerializer, "componentLayoutSerializer");

            _registrationRequest = registrationRequest;
            _hwndViewChannelOperationProvider = hwndViewChannelOperationProvider;
            _extensionsSet = extensionsSet;
            _backgroundTaskFactory = backgroundTaskFactory;
            _logContextProvider = logContextProvider;
        }

        #region IRemoteClientServiceFacade Implementation

        /// <summary>
        /// Goes straight to the base contract, so it does not depend on what the extensions set
        /// holds.
        /// </summary>
        public void Shutdown()
        {
            _hwndViewChannelOperationProvider.Do(s => s.Shutdown(), _logContextProvider);
        }

        public void Attach()
        {
            // Template for the extension-backed methods below: look up the extension, call it
            // through Do or Get if present, and otherwise log and return without a remote call.
            var attachExtension = _extensionsSet.GetExtension<IAttachExtension>();
            if (attachExtension != null)
                attachExtension.Do(s => s.AttachRequest(), _logContextProvider);
            else
                Log.InfoFormat("Attach. Remote address {0} doesn't expose IAttachExtension", _registrationRequest.RemoteViewAddress);
        }

        public void ClosingRequest()
        {
            _hwndViewChannelOperationProvider.Do(s => s.ClosingRequest(), _logContextProvider);
        }

        public void CloseRequest()
        {
            _hwndViewChannelOperationProvider.Do(s => s.CloseRequest(), _logContextProvider);
        }

        public void SetLocation(Point location)
        {
            _hwndViewChannelOperationProvider.Do(s => s.SetLocation(location), _logContextProvider);
        }

        public void SetIsActive(bool isActive)
        {
            _hwndViewChannelOperationProvider.Do(s => s.SetIsActive(isActive), _logContextProvider);
        }

        public void SetIsSelected(bool isSelected)
        {
            // Selection differs from SetIsActive, which uses the base contract and never checks
            // for an extension.
            var selectionExtension = _extensionsSet.GetExtension<ISelectionExtension>();
            if (selectionExtension != null)
                selectionExtension.Do(s => s.SetIsSelected(isSelected), _logContextProvider);
            else
                Log.InfoFormat("SetIsSelected. Remote address {0} doesn't expose ISelectionExtension", _registrationRequest.RemoteViewAddress);
        }

        public void SetWindowState(WindowState windowState)
        {
            var windowStateExtension = _extensionsSet.GetExtension<IWindowStateExtension>();
            if (windowStateExtension != null)
                windowStateExtension.Do(s => s.SetWindowState(windowState), _logContextProvider);
            else
                Log.InfoFormat("SetWindowState. Remote address {0} doesn't expose IWindowStateExtension", _registrationRequest.RemoteViewAddress);
        }

        public void SetSize(Size size)
        {
            var windowSizeExtension = _extensionsSet.GetExtension<IWindowSizeExtension>();
            if (windowSizeExtension != null)
                windowSizeExtension.Do(s => s.SetWindowSize(size), _logContextProvider);
            else
                Log.InfoFormat("SetSize. Remote address {0} doesn't expose IWindowSizeExtension", _registrationRequest.RemoteViewAddress);
        }

        public void SetTitleOverride(bool isTitleOverriden)
        {
            // SetTitleOverride and SetIsSingleComponent share IClientStateExtension, so a remote
            // side without it ignores both settings.
            var clientStateExtension = _extensionsSet.GetExtension<IClientStateExtension>();
            if (clientStateExtension != null)
                clientStateExtension.Do(s => s.SetIsTitleOverriden(isTitleOverriden), _logContextProvider);
            else
                Log.InfoFormat("SetTitleOverride. Remote address {0} doesn't expose IClientStateExtension", _registrationRequest.RemoteViewAddress);
        }

        public void SetIsSingleComponent(bool amIAlone)
        {
            var clientStateExtension = _extensionsSet.GetExtension<IClientStateExtension>();
            if (clientStateExtension != null)
                clientStateExtension.Do(s => s.SetIsSingleComponent(amIAlone), _logContextProvider);
            else
                Log.InfoFormat("SetIsSingleComponent. Remote address {0} doesn't expose IClientStateExtension", _registrationRequest.RemoteViewAddress);
        }

        public void PropagateAreaIdToClient(UiKey hostAreaId)
        {
            // The host area key reaches the client only when it exposes IHostAreaExtension;
            // otherwise the client never learns its area.
            var hostAreaExtension = _extensionsSet.GetExtension<IHostAreaExtension>();
            if (hostAreaExtension != null)
                hostAreaExtension.Do(s => s.SetHostAreaId(hostAreaId), _logContextProvider);
            else
                Log.InfoFormat("PropagateAreaIdToClient. Remote address {0} doesn't expose IHostAreaExtension", _registrationRequest.RemoteViewAddress);
        }

        public OnBeforeCloseWarningDto RaiseOnBeforeClose()
        {
            // When the extension is present, the warning comes from Get; otherwise this method
            // returns null, which callers must handle.
            var closingProtocolExtensions = _extensionsSet.GetExtension<IClosingProtocolExtension>();
            if (closingProtocolExtensions != null)
                return closingProtocolExtensions.Get(s => s.RaiseOnBeforeClose(), _logContextProvider);

            Log.InfoFormat("RaiseOnBeforeClose. Remote address {0} doesn't expose IClosingProtocolExtension", _registrationRequest.RemoteViewAddress);
            return null;
        }

        public void RaisePerformClosingAction()
        {
            // Uses the same IClosingProtocolExtension lookup as RaiseOnBeforeClose, so a client
            // without it skips both closing-protocol steps.
            var closingProtocolExtensions = _extensionsSet.GetExtension<IClosingProtocolExtension>();
            if (closingProtocolExtensions != null)
                closingProtocolExtensions.Do(s => s.RaisePerformClosingAction(), _logContextProvider);
            else
                Log.InfoFormat("RaisePerformClosingAction. Remote address {0} doesn't expose IClosingProtocolExtension", _registrationRequest.RemoteViewAddress);
        }

        public IntPtr GetHandle()
        {
            // Fetches the handle synchronously through Get on the base contract.
            return _hwndViewChannelOperationProvider.Get(s => s.GetHandle(), _logContextProvider);
        }

        public Task<SerializedRemoteAreaLayout> GetLayout()
        {
            // Asynchronous, unlike the other getters: the Task is returned at once and completes
            // when the remote End call finishes.
            var layoutExtension = _extensionsSet.GetExtension<ILayoutExtension>();
            if (layoutExtension != null)
                return layoutExtension.Get(s => _backgroundTaskFactory.FromAsync(s.BeginGetLayoutAsync, s.EndGetLayoutAsync, null), _logContextProvider);

            Log.InfoFormat("GetLayout. Remote address {0} doesn't expose ILayoutExtension", _registrationRequest.RemoteViewAddress);
            // When the extension is missing, null is wrapped with FromValue instead of returned
            // bare, so GetLayout still hands back a task.
            return ThreadingExtensions.FromValue<SerializedRemoteAreaLayout>(null);
        }

        #endregion
    }
}
