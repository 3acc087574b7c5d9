/*
 * Restores and saves the state of remote view tabs as RemoteViewModelState. On load, the tab gets
 * its saved title and icon at once. A view model is built around a promise that is not yet
 * fulfilled. A restoration context is then handed to the remote views controller under the area
 * id. The remote content arrives later through OnClientConnected, which fulfils the promise. On
 * save, state is rebuilt from the live area controller when one exists; otherwise it falls back to
 * the state the tab was restored from.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class RemoteViewsSerializer : IComponentStateSerializer<IRemoteViewVm, RemoteViewModelState>
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewsSerializer>();

        private readonly IRemoteViewsController _remoteViewsController;
        private readonly IFactory<IRemoteViewModelPromise, IRemoteViewVm> _viewModelFactory;
        private readonly IVisualUtilities _visualUtilities;
        private readonly IRemoteViewsProgressObserverFactory _remoteViewsProgressObserverFactory;

        public RemoteViewsSerializer(
            IRemoteViewsController remoteViewsController,
            IFactory<IRemoteViewModelPromise, IRemoteViewVm> viewModelFactory,
            IVisualUtilities visualUtilities,
            IRemoteViewsProgressObserverFactory remoteViewsProgressObserverFactory)
        {
            Guard.ArgumentIsNotNull(remoteViewsController, nameof(remoteViewsController));
            Guard.ArgumentIsNotNull(viewModelFactory, nameof(viewModelFactory));
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));
            Guard.ArgumentIsNotNull(remoteViewsProgressObserverFactory, nameof(remoteViewsProgressObserverFactory));

            _remoteViewsController = remoteViewsController;
            _viewModelFactory = viewModelFactory;
            _visualUtilities = visualUtilities;
            _remoteViewsProgressObserverFactory = remoteViewsProgressObserverFactory;
        }

        /// <summary>
        /// Returns an already completed task holding a view model whose content is still pending,
        /// so the tab exists before the remote side connects. The context built here is handed to
        /// the controller keyed by componentState.RemoteAreaId.
        /// </summary>
        public Task<IRemoteViewVm> LoadAsync(IUiComponent component, RemoteViewModelState componentState)
        {
            // The format placeholders are not in argument order: {3} is the area id, printed
            // first, and {0} to {2} follow the argument list.
            Logger.InfoFormat(
                "Restoring remote area id: {3}, remote view id: {0}, remote factory key: {1}, app instance id: {2}",
                componentState.RemoteViewId, componentState.RemoteContentFactoryKey, componentState.RemoteAppInstanceId, componentState.RemoteAreaId);

            // The component must expose all three controllers; each guard checks that one lookup
            // succeeded.
            Guard.IsTrue(component.TryGetController(out IViewController viewController));
            Guard.IsTrue(component.TryGetController(out IFreezableController freezableController));
            Guard.IsTrue(component.TryGetController(out IIconComponentPart iconController));

            // Title and icon come from the saved state so the tab looks right before any remote
            // content connects.
            viewController.Title = componentState.Title;
            iconController.Icon = _visualUtilities.GetImageFromPngBytesSafe(componentState.Icon);

            // The same parameter object goes to both the promise and the context; the context
            // later fulfils the promise with parameter.ChangeView applied to the client handle.
            IRemoteViewModelParameter parameter = new RemoteViewModelParameter(componentState);
            IRemoteViewModelPromise promise = new RemoteViewModelPromise(parameter);
            IRemoteViewVm viewModel = _viewModelFactory.Create(promise);

            // The context owns this subscription and disposes it on connection or on close.
            IDisposable loadingProgressSubscription = _remoteViewsProgressObserverFactory.SubscribeProgressObserver(viewModel, componentState);

            IRemoteViewRestorationContext context = new RemoteViewRestorationContext(promise, parameter, component,
                viewController, freezableController, loadingProgressSubscription);

            _remoteViewsController.RegisterRestoringComponent(componentState.RemoteAreaId, context);

            return viewModel.FromValue();
        }

        /// <summary>
        /// Has three outcomes: an empty container when the view model has no open parameters, the
        /// original restored state when no live area controller exists, or fresh state read from
        /// the live controller.
        /// </summary>
        public Task<Container<RemoteViewModelState>> SaveAsync(IUiComponent component, IRemoteViewVm content)
        {
            IRemoteViewModelParameter parameters = content.ViewOpenParameters;
            if (parameters == null)
            {
                Logger.WarnFormat("No remote view is assigned to {0}", component.ComponentKey);
                return default(Container<RemoteViewModelState>).FromValue();
            }

            IRemoteViewController remoteViewController = _remoteViewsController.TryGetRemoteAreaController(parameters.RemoteAreaId);
            if (remoteViewController == null)
            {
                // Warns only when there is no original state either, so a tab that still holds its
                // restored state is saved without a warning.
                if (!parameters.OriginalState.HasValue)
                {
                    Logger.WarnFormat("No controller corresponds to saving component {0}", component);
                }
                
                return parameters.OriginalState.FromValue();
            }

            // Title and icon are read live, so changes made since restore are kept; content keys
            // also come from the controller, while the ids come from the parameters.
            string tabTitle = remoteViewController.GetTitle();
            byte[] lastIconBytes = remoteViewController.GetLastIconBytes();

            return new Container<RemoteViewModelState>(
                new RemoteViewModelState(
                    parameters.RemoteViewId,
                    parameters.RemoteAreaId,
                    remoteViewController.RemoteContentKey,
                    remoteViewController.RemoteContentFactoryKey,
                    parameters.RemoteWindowCorrelationId,
                    parameters.RemoteAppInstanceId,
                    tabTitle,
                    lastIconBytes)).FromValue();
        }

        /// <summary>
        /// Tracks one restoring tab until it closes or finishes. Two things must happen for the
        /// component task to complete: OnClientConnected fulfils the promise, and the tab's Frozen
        /// event sets the result and shows the view. Closing at any point cancels the task and
        /// drops references. _stateAccess serializes these three paths.
        /// </summary>
        private class RemoteViewRestorationContext : IRemoteViewRestorationContext
        {
            /// <summary>
            /// A pre-canceled task shared by every context and returned when a client connects to a
            /// tab that is already closed; awaiting it throws TaskCanceledException.
            /// </summary>
            private static readonly Task<IUiComponent> CanceledComponent = GetCanceledComponentTask();

            private readonly TaskCompletionSource<IUiComponent>
                _uiComponentTaskCompletionSource = new TaskCompletionSource<IUiComponent>();

            /// <summary>
            /// Guards _isClosed, the completion source and the clearing of the reference fields.
            /// </summary>
            private readonly object _stateAccess = new object();
            private readonly IDisposable _loadingProgressSubscription;

            private readonly IRemoteViewModelPromise _promise;
            /// <summary>
            /// Not readonly because it is cleared on close, after which RemoteViewId reports
            /// UiKey.Empty.
            /// </summary>
            private IRemoteViewModelParameter _parameter;
            private IUiComponent _component;
            private IViewController _viewController;
            private IFreezableController _freezableController;
            private bool _isClosed;

            public RemoteViewRestorationContext(
                IRemoteViewModelPromise promise,
                IRemoteViewModelParameter parameter,
                IUiComponent component,
                IViewController viewController,
                IFreezableController freezableController,
                IDisposable loadingProgressSubscription)
            {
                _promise = promise;
                _parameter = parameter;
                _component = component;
                _viewController = viewController;
                _freezableController = freezableController;
                _loadingProgressSubscription = loadingProgressSubscription;

                // Handlers are attached before IsDestroyed is checked. A close that happens after
                // attaching reaches the handler, and one that already happened is handled by the
                // direct call.
                freezableController.Frozen += OnTabFrozen;
                viewController.Closed += OnClosed;
                if (viewController.IsDestroyed)
                {
                    OnClosed(viewController, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Disposes the progress subscription first, since loading has ended either way. If the
            /// tab is still open, the promise gets a parameter bound to the client handle. The
            /// returned task completes when the tab freezes, or is canceled if the tab closes
            /// first.
            /// </summary>
            public Task<IUiComponent> OnClientConnected(System.AddIn.Contract.INativeHandleContract clientHandleContract)
            {
                lock (_stateAccess)
                {
                    _loadingProgressSubscription.Dispose();

                    if (_isClosed)
                    {
                        Logger.WarnFormat("Remote view {0} connected after Tab.Closed event", RemoteViewId);
                        return CanceledComponent;
                    }

                    Logger.InfoFormat("Remote view connected to restoring component {0}", _parameter.RemoteViewId);
                    _promise.Produce(_parameter.ChangeView(clientHandleContract));

                    return _uiComponentTaskCompletionSource.Task;
                }
            }

            public IRemoteViewModelPromise RemoteViewModelPromise => _promise;

            public UiKey RemoteViewId
            {
                get
                {
                    if (_parameter != null)
                    {
                        return _parameter.RemoteViewId;
                    }

                    return UiKey.Empty;
                }
            }

            private static Task<IUiComponent> GetCanceledComponentTask()
            {
                var source = new TaskCompletionSource<IUiComponent>();
                source.SetCanceled();
                return source.Task;
            }

            /// <summary>
            /// Unsubscribes at once so the result is set at most once; a freeze after close does
            /// nothing.
            /// </summary>
            private void OnTabFrozen(object sender, EventArgs e)
            {
                lock (_stateAccess)
                {
                    _freezableController.Frozen -= OnTabFrozen;
                    if (_isClosed)
                    {
                        return;
                    }

                    // The result is set before Show, so whoever awaits the component task has it
                    // by the time the view is shown.
                    _uiComponentTaskCompletionSource.SetResult(_component);
                    _viewController.Show();
                }
            }

            /// <summary>
            /// TrySetCanceled is used because a freeze may already have set the result, in which
            /// case the task stays completed. Clearing the fields drops this context's references
            /// to the component and its controllers once the tab is gone.
            /// </summary>
            private void OnClosed(object sender, EventArgs e)
            {
                Logger.InfoFormat("Remote view {0} closed event received", _parameter.RemoteViewId);
                lock (_stateAccess)
                {
                    _freezableController.Frozen -= OnTabFrozen;
                    _viewController.Closed -= OnClosed;

                    _isClosed = true;
                    _uiComponentTaskCompletionSource.TrySetCanceled();
                    _loadingProgressSubscription.Dispose();

                    _parameter = null;
                    _component = null;
                    _viewController = null;
                    _freezableController = null;
                }
            }
        }
    }
}
