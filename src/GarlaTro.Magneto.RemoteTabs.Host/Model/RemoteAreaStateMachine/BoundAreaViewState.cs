/*
 * Final area state, which holds the promise, the remote view controller and the built UI
 * component. Later produce calls return the same component and record the native handle. When a
 * different controller arrives, the old one is shut down, the new one takes over the old window
 * state, and the promise is produced again for the new client. The state stays itself after any
 * controller change and disposes whatever controller it holds at the end.
 */
using System.AddIn.Contract;
using System.Threading.Tasks;
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine
{
    internal class BoundAreaViewState
        : RemoteAreaStateBase
    {
        private readonly IRemoteViewModelPromise _promise;
        private readonly IUiComponent _uiComponent;

        private IRemoteViewController _controller;
        /// <summary>
        /// Stays null until a produce call arrives. A controller swap that happens before any
        /// produce call passes null into the new parameter.
        /// </summary>
        private INativeHandleContract _nativeHandleContract;

        public BoundAreaViewState(
           RemoteViewRegistrationRequest request,
           IRemoteViewModelPromise promise,
           IRemoteViewController controller,
           IUiComponent uiComponent
        )
        {
            Guard.ArgumentIsNotNull(request, nameof(request));
            Guard.ArgumentIsNotNull(promise, nameof(promise));
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(uiComponent, nameof(uiComponent));

            _promise = promise;
            _controller = controller;
            // The client learns its area id as soon as the controller is bound.
            _controller.PropagateAreaIdToClient(request.RemoteViewAreaId);
            _uiComponent = uiComponent;
            SetRequest(request);
        }


        protected override Task<IUiComponent> ProduceUiComponentTaskCore(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract)
        {
            _nativeHandleContract = nativeHandleContract;

            // The component is never rebuilt here. Each produce returns the same instance as a
            // finished task.
            return _uiComponent.FromValue();
        }


        protected override RemoteAreaStateBase SetControllerCore(IRemoteViewController controller)
        {
            // Setting the same controller again does nothing. Only a different instance triggers
            // the swap below.
            if (!ReferenceEquals(_controller, controller))
            {
                // Re-set controller
                var oldController = _controller;
                // The window state is read before the old controller is closed and disposed,
                // because afterwards it is no longer available.
                WindowState lastWindowState = oldController.GetLastWindowState();
                oldController.ControllerSet.UnwrapVm();
                oldController.CloseRemoteView();
                oldController.Dispose();

                _controller = controller;
                // The new controller skips the incoming size parameters once and takes on the old
                // window state, so the view keeps its last size and placement.
                _controller.SkipSizeParametersOnce();
                _controller.Synchronize(lastWindowState);
                _controller.PropagateAreaIdToClient(Request.RemoteViewAreaId);

                // Produce again in order this to be called once new remote client has connected
                var param = new RemoteViewModelParameter(Request.RemoteViewId, Request.RemoteViewAreaId, Request.RemoteAppInstanceId, Request.RemoteWindowCorrelationId, _nativeHandleContract);
                // Producing again lets the newly connected remote client receive the view
                // parameters, including the native handle from the latest produce call.
                _promise.Produce(param);
            }

            // The area always stays in this bound state, even after a swap.
            return this;
        }


        public override void Dispose()
        {
            // Only the current controller is disposed. Controllers that were replaced were already
            // disposed during the swap.
            _controller.Dispose();
        }
    }
}
