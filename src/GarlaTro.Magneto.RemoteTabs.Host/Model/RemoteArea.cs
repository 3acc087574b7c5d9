using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using System;
using System.Threading.Tasks;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.RemoteAreaStateMachine;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Manages a <see cref="IRemoteViewController"/> and its component.
    /// </summary>
    internal class RemoteArea : IDisposable
    {
        private readonly UiKey _remoteAreaId;
        private UiKey _uiComponentKey;
        /// <summary>
        /// Guards _state, _uiComponentKey and the replacement of _remoteViewControllerSource; all
        /// state reads and transitions go through this lock.
        /// </summary>
        private readonly object _stateAccess = new object();

        //State - ensure state is colocated on the same class.
        private RemoteAreaStateMachine.RemoteAreaStateBase _state;
        /// <summary>
        /// Completed with the controller when one is set. It is replaced with a fresh source once
        /// it has been used, so each controller or request gets its own warm-up task.
        /// </summary>
        private TaskCompletionSource<IRemoteViewController> _remoteViewControllerSource
            = new TaskCompletionSource<IRemoteViewController>();
        /// <summary>
        /// Only the public Build methods create instances, and each one picks the initial state:
        /// binding, restoring or awaiting content.
        /// </summary>
        private RemoteArea(UiKey areaId)
        {
            _remoteAreaId = areaId;
        }

        private RemoteArea(
            RemoteViewRegistrationRequest request,
            IUiFactory<IUiComponent, IRemoteViewModelPromise> viewFactory,
            UiKey regionToOpenIn) : this(request.RemoteViewAreaId)
        {
            _state = new BindingAreaViewState(request, viewFactory, regionToOpenIn);
        }

        private RemoteArea(IRemoteViewRestorationContext restorationContext, UiKey areaId) : this(areaId)
        {
            _state = new RestoringAreaViewState(restorationContext);
        }

        private RemoteArea(RemoteAreaContext remoteAreaContext, UiKey areaId) : this(areaId)
        {
            _state = new AwaitingAreaViewState(remoteAreaContext);
        }

        /// <summary>
        /// Given a view registration request, create an unrealized remote area.
        /// 
        /// Unrealized means there is no part of this instance currently active or engaged
        /// with a remote process. Call Realize to engage this class.
        /// </summary>
        public static RemoteArea Build(RemoteViewRegistrationRequest request,
            IUiFactory<IUiComponent, IRemoteViewModelPromise> viewFactory,
            UiKey regionToOpenIn)
        {
            Guard.ArgumentIsNotNull(viewFactory, nameof(viewFactory));
            return new RemoteArea(request, viewFactory, regionToOpenIn);
        }

        public static RemoteArea BuildRestoring(IRemoteViewRestorationContext restorationContext, UiKey areaId)
        {
            Guard.ArgumentIsNotNull(restorationContext, nameof(restorationContext));

            return new RemoteArea(restorationContext, areaId);
        }

        public static RemoteArea BuildWaitingForContent(RemoteAreaContext remoteAreaContext, UiKey areaId)
        {
            Guard.ArgumentIsNotNull(remoteAreaContext, nameof(remoteAreaContext));

            return new RemoteArea(remoteAreaContext, areaId);
        }

        public UiKey RemoteAreaId => _remoteAreaId;

        /// <summary>
        /// Callers must read this again after AssociateWithRequest, because the source is replaced
        /// there and a previously returned task is cancelled.
        /// </summary>
        public Task<IRemoteViewController> RemoteViewControllerWarmUpTask
        {
            get
            {
                lock (_stateAccess)
                {
                    //Task completion source
                    return _remoteViewControllerSource.Task;
                }

            }
        }
        /// <summary>
        /// Get the realized <see cref="IRemoteViewController.RemoteViewId"/>
        /// </summary>
        public UiKey RemoteViewId
        {
            get
            {
                lock (_stateAccess)
                {
                    return _state.RemoteViewId;
                }
            }
        }

        public UiKey RemoteContentContainerKey
        {
            get
            {
                lock (_stateAccess)
                {
                    return _state.RemoteContentContainerKey;
                }
            }
        }

        /// <summary>
        /// Get the <see cref="IUiComponent.ComponentKey"/> for the <see cref="IRemoteViewController.UiComponent"/>
        /// owned by this class instance.
        /// 
        /// If this instance is not yet realized, this operation is invalid.
        /// </summary>
        public UiKey UiComponentKey
        {
            get
            {
                lock (_stateAccess)
                {
                    return _uiComponentKey;
                }
            }
        }

        /// <summary>
        /// Produce a new <see cref="IUiComponent"/> that will produce an <see cref="IRemoteViewController"/>
        /// that will result in a <see cref="IRemoteViewController.UiComponent"/> being added to an <see cref="IUiRegion"/>
        /// and the <see cref="IRemoteViewController.UiComponent"/>'s event loop and ambassador being activated.
        /// 
        /// Once the <see cref="IRemoteViewController.UiComponent"/> is removed from the <see cref="IUiRegion"/> the
        /// event loop and the ambassador are stopped.
        /// </summary>
        public Task<IUiComponent> ProduceUiComponent(
            RemoteViewRegistrationRequest request,
            IChannelOperationProvider<INativeHandleContractService> hwndViewChannelOperationProvider)
        {
            // The proxy is created outside the lock so that only the state call is serialized.
            var nativeHandleContractProxy = new NativeHandleContractWcfProxy(hwndViewChannelOperationProvider);
            lock (_stateAccess)
            {
                return _state.ProduceUiComponentTask(request, nativeHandleContractProxy);
            }
        }

        public void SetController(IRemoteViewController controller)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller)); ;
            TaskCompletionSource<IRemoteViewController> source;
            lock (_stateAccess)
            {
                // The state object decides the next state. The component key is taken from the
                // controller that has just been set, so it stays empty until a controller is set.
                _state = _state.SetController(controller);
                _uiComponentKey = controller.ControllerSet.UiComponent.ComponentKey;

                // A source that has already completed cannot take a new result, so a fresh one is
                // created for this controller.
                if (_remoteViewControllerSource.Task.IsCompleted)
                {
                    //Task completion source has already been used, restore it
                    _remoteViewControllerSource = new TaskCompletionSource<IRemoteViewController>();
                }
                source = _remoteViewControllerSource;
            }

            // This runs outside the lock, so continuations of the warm-up task are not run while
            // the lock is held. TrySetResult does nothing if the source was completed meanwhile.
            source.TrySetResult(controller);

        }

        public void Dispose()
        {
            lock (_stateAccess)
            {
                _state.Dispose();
            }
        }

        public void AssociateWithRequest(RemoteViewRegistrationRequest request)
        {
            //Cancel any awaiting context requests because they are invalid.
            lock (_stateAccess)
            {
                //Note: The nature of awaiting a task allows the entirety of a method to be 
                //run on a separate thread. The only gurarantee we have is execution before/after usage of a "wait".
                //Because of this, we must ensure the creation of the task completion source is done prior to the access.
                _remoteViewControllerSource.TrySetCanceled();
                // The replacement is made under the same lock as the cancellation, so no reader
                // can obtain the cancelled task once the new request has been applied.
                _remoteViewControllerSource = new TaskCompletionSource<IRemoteViewController>();
                _state.SetRequest(request);
            }
        }
    }

    /// <summary>
    /// Pairs the view model promise with the UI component that an area waiting for content is built
    /// from. Both are required to be non-null.
    /// </summary>
    internal sealed class RemoteAreaContext
    {
        private readonly IRemoteViewModelPromise _promise;
        private readonly IUiComponent _uiComponent;

        public RemoteAreaContext(IRemoteViewModelPromise promise,
            IUiComponent uiComponent)
        {
            Guard.ArgumentIsNotNull(promise, nameof(promise));
            Guard.ArgumentIsNotNull(uiComponent, nameof(uiComponent));
            _promise = promise;
            _uiComponent = uiComponent;
        }

        public IUiComponent UiComponent => _uiComponent;

        public IRemoteViewModelPromise Promise => _promise;
    }
}
