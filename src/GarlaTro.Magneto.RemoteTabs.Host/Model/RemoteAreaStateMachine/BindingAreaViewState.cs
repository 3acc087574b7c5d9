/*
 * Area state for a freshly registered view that still needs a UI component. Producing builds a
 * promise from the request and native handle, then asks the view factory to create the component
 * in a chosen region or a new window. Once that task has finished, setting a controller hands the
 * promise and built component to BoundAreaViewState. ProduceUiComponentTask must run before
 * SetController.
 */
using System.AddIn.Contract;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine
{
    internal class BindingAreaViewState
        : RemoteAreaStateBase
    {
        private readonly IUiFactory<IUiComponent, IRemoteViewModelPromise> _viewFactory;
        private readonly UiKey _regionToOpenIn;
        private readonly RemoteViewRegistrationRequest _initialRequest;

        /// <summary>
        /// Both fields stay null until ProduceUiComponentTaskCore runs, so SetControllerCore
        /// depends on that call happening first.
        /// </summary>
        private IRemoteViewModelPromise _promise;
        private Task<IUiComponent> _uiComponentTask;

        public BindingAreaViewState(
              RemoteViewRegistrationRequest request
            , IUiFactory<IUiComponent, IRemoteViewModelPromise> viewFactory
            , UiKey regionToOpenIn
        )
        {
            Guard.ArgumentIsNotNull(viewFactory, nameof(viewFactory));

            _viewFactory = viewFactory;
            _regionToOpenIn = regionToOpenIn;
            SetRequest(request);
            // Kept apart from the base Request so later produce calls can be checked against the
            // request this state was built for.
            _initialRequest = request;
        }


        protected override Task<IUiComponent> ProduceUiComponentTaskCore(RemoteViewRegistrationRequest request, INativeHandleContract nativeHandleContract)
        {
            // Producing with a different request is rejected, so one binding state only ever
            // serves its own view.
            Guard.AreEqual(_initialRequest, request, () => "Cannot transit from binding state with different request");

            var param = new RemoteViewModelParameter(request.RemoteViewId, request.RemoteViewAreaId, request.RemoteAppInstanceId, request.RemoteWindowCorrelationId, nativeHandleContract);

            // An empty region key falls back to the desktop region key, which opens the view in a
            // new window. Any other key opens it in that existing region.
            var key = DesktopRegionBuilder.Key;
            if(!_regionToOpenIn.IsEmpty)
            {
                Logger.InfoFormat("Opening view {0} in existing region {1}", request.RemoteViewId, _regionToOpenIn);
                key = _regionToOpenIn;
            }
            else
            {
                Logger.InfoFormat("Opening view {0} in new window", request.RemoteViewId);
            }

            _promise = new RemoteViewModelPromise(param);
            // The window correlation id and the region key form the factory context, and the view
            // area id becomes the component key.
            _uiComponentTask = _viewFactory.CreateAsync(_promise, new UiFactoryComponentContext(request.RemoteWindowCorrelationId, key)
            {
                ComponentKey = request.RemoteViewAreaId
            });

            return _uiComponentTask;
        }


        protected override RemoteAreaStateBase SetControllerCore(IRemoteViewController controller)
        {
            // The controller may only arrive after the factory task completes. Reading Result on
            // an unfinished task would block, so this throws instead.
            if (!_uiComponentTask.IsCompleted)
            {
                throw new System.InvalidOperationException("Trying to set controller while component is not built");
            }

            return new BoundAreaViewState(Request, _promise, controller, _uiComponentTask.Result);
        }
    }
}
