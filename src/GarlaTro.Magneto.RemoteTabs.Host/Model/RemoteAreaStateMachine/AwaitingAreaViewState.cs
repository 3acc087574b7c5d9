/*
 * Area state for a view whose UI component already exists in a shared RemoteAreaContext, as when a
 * view is restored. When the remote client connects, the context's promise receives the view
 * parameters and the existing component is handed back. Setting a controller then moves the area
 * to BoundAreaViewState.
 */
using System.AddIn.Contract;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine
{
    internal class AwaitingAreaViewState
        : RemoteAreaStateBase
    {
        private readonly RemoteAreaContext _remoteAreaContext;

        public AwaitingAreaViewState(RemoteAreaContext remoteAreaContext)
        {
            Guard.ArgumentIsNotNull(remoteAreaContext, nameof(remoteAreaContext));

            _remoteAreaContext = remoteAreaContext;
        }


        /// <summary>
        /// No component is built here. The context already holds it, so it is wrapped in a finished
        /// task.
        /// </summary>
        protected override Task<IUiComponent> ProduceUiComponentTaskCore(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract)
        {
            // When restoration context it created uiComponent is immediatelly also created and returned
            var param = new RemoteViewModelParameter(request.RemoteViewId, request.RemoteViewAreaId, request.RemoteAppInstanceId, request.RemoteWindowCorrelationId, nativeHandleContract);
            _remoteAreaContext.Promise.Produce(param);

            return _remoteAreaContext.UiComponent.FromValue();
        }


        /// <summary>
        /// Request must already be set through SetRequest, because this constructor does not set
        /// it, and both the base logging and the BoundAreaViewState guard need it to be non-null.
        /// </summary>
        protected override RemoteAreaStateBase SetControllerCore(IRemoteViewController controller)
        {
            // When restoring view is opened we need to set last restored position
            controller.SkipSizeParametersOnce();

            // The bound state reuses the context's promise and component, so the component
            // produced earlier stays the one that is shown.
            return new BoundAreaViewState(
                Request,
                _remoteAreaContext.Promise,
                controller,
                _remoteAreaContext.UiComponent
            );
        }
    }
}
