/*
 * Base class for the states of a remote view area. The public ProduceUiComponentTask and
 * SetController check their arguments and log, then call the abstract Core methods. SetController
 * returns the state the area should hold next. Each state shares a request slot and a logger.
 */
using System;
using System.AddIn.Contract;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine
{
    internal abstract class RemoteAreaStateBase : IDisposable
    {
        private RemoteViewRegistrationRequest _request;

        protected readonly ILog Logger;

        protected RemoteViewRegistrationRequest Request => _request;

        protected RemoteAreaStateBase()
        {
            // The logger is named after the concrete state type, so log lines show which state
            // handled the call.
            Logger = LogManager.GetLogger(GetType().Name);
        }

        /// <summary>
        /// Virtual so a state can report an id before any request exists. Without a request, it
        /// falls back to UiKey.Empty.
        /// </summary>
        public virtual UiKey RemoteViewId => Request?.RemoteViewId ?? UiKey.Empty;

        /// <summary>
        /// Also taken from the request's RemoteViewId, but it is not virtual, so overrides of
        /// RemoteViewId do not change it.
        /// </summary>
        public UiKey RemoteContentContainerKey => Request?.RemoteViewId ?? UiKey.Empty;

        protected abstract Task<IUiComponent> ProduceUiComponentTaskCore(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract);

        protected abstract RemoteAreaStateBase SetControllerCore(IRemoteViewController controller);

        /// <summary>
        /// Both the request and the native handle must be non-null before any state sees them.
        /// </summary>
        public Task<IUiComponent> ProduceUiComponentTask(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract)
        {
            Guard.ArgumentIsNotNull(request, nameof(request));
            Guard.ArgumentIsNotNull(nativeHandleContract, nameof(nativeHandleContract));

            Logger.InfoFormat("Producing view {0}", request.RemoteViewId);
            return ProduceUiComponentTaskCore(request, nativeHandleContract);
        }


        public RemoteAreaStateBase SetController(IRemoteViewController controller)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));

            // Request is read without a null check, so SetRequest must have been called before a
            // controller is set.
            Logger.InfoFormat("Setting controller for view {0}", Request.RemoteViewId);
            return SetControllerCore(controller);
        }


        /// <summary>
        /// No guard here. A null request just resets the view id properties to UiKey.Empty.
        /// </summary>
        public void SetRequest(RemoteViewRegistrationRequest request)
        {
            _request = request;
        }


        public virtual void Dispose()
        {
        }
    }
}
