/*
 * Area state for a view being restored through an IRemoteViewRestorationContext. When the client
 * connects, the context is passed the native handle and supplies the component task. Once that
 * task has finished, setting a controller moves the area to BoundAreaViewState with the context's
 * promise.
 */
using System;
using System.AddIn.Contract;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine
{
    internal class RestoringAreaViewState
        : RemoteAreaStateBase
    {
        private readonly IRemoteViewRestorationContext _restorationContext;

        private Task<IUiComponent> _uiComponentTask;

        public RestoringAreaViewState(IRemoteViewRestorationContext restorationContext)
        {
            Guard.ArgumentIsNotNull(restorationContext, nameof(restorationContext));

            _restorationContext = restorationContext;
        }


        /// <summary>
        /// The id comes from the restoration context, so it is known before any request is set.
        /// </summary>
        public override UiKey RemoteViewId => _restorationContext.RemoteViewId;


        protected override Task<IUiComponent> ProduceUiComponentTaskCore(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract)
        {
            // The request is ignored. Only the native handle goes to the context, and the returned
            // task is kept for SetControllerCore.
            _uiComponentTask = _restorationContext.OnClientConnected(nativeHandleContract);
            return _uiComponentTask;
        }


        protected override RemoteAreaStateBase SetControllerCore(IRemoteViewController controller)
        {
            // This requires a finished produce task. If no produce call happened first, the field
            // is still null.
            if (!_uiComponentTask.IsCompleted)
            {
                throw new InvalidOperationException("Trying to set controller while component is not builded");
            }

            // Request must be set beforehand, because BoundAreaViewState rejects a null request.
            return new BoundAreaViewState(Request, _restorationContext.RemoteViewModelPromise, controller, _uiComponentTask.Result);
        }
    }
}
