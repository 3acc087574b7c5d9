/*
 * Shows placeholder screens inside an area: navigation, app already running, insufficient
 * permission and session expired. Each public method logs, then passes a view-model factory and an
 * initializer for its screen's arguments to CreateViewInArea. That method builds a new view model,
 * view and remote view controller on the main context, wires them together, and optionally
 * activates the controller and subscribes a close callback.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal class PlaceHolderService : IPlaceHolderService
    {
        private static readonly ILog Log = LogManager.GetLogger<IPlaceHolderService>();

        /// <summary>
        /// Factories rather than instances, so every call gets a new view model and controller.
        /// </summary>
        private readonly Func<IRemoteViewController> _remoteControllerFactory;
        private readonly Func<IInAppNavigationViewModel> _inAppNavigationViewModelFactory;
        private readonly Func<IAppAlreadyRunningScreenViewModel> _appAlreadyRunningScreenViewModelFactory;
        private readonly Func<IInsufficientPermissionScreenViewModel> _insufficientPermissionScreenModelFactory;
        private readonly Func<ISessionExpiredScreenViewModel> _sessionExpiredScreenViewModelFactory;

        public PlaceHolderService(Func<IRemoteViewController> remoteControllerFactory,
            Func<IInAppNavigationViewModel> inAppNavigationViewModelFactory,
            Func<IAppAlreadyRunningScreenViewModel> appAlreadyRunningScreenViewModelFactory,
            Func<IInsufficientPermissionScreenViewModel> insufficientPermissionScreenModelFactory,
            Func<ISessionExpiredScreenViewModel> sessionExpiredScreenViewModelFactory)
        {
            _remoteControllerFactory = remoteControllerFactory;
            _inAppNavigationViewModelFactory = inAppNavigationViewModelFactory;
            _appAlreadyRunningScreenViewModelFactory = appAlreadyRunningScreenViewModelFactory;
            _insufficientPermissionScreenModelFactory = insufficientPermissionScreenModelFactory;
            _sessionExpiredScreenViewModelFactory = sessionExpiredScreenViewModelFactory;
        }

        public async Task ShowNavigationScreen(UiKey areaId, bool activate, bool showOnlyIfAreaPrepared = false)
        {
            Log.Info($"{nameof(ShowNavigationScreen)}({areaId})");
            await CreateViewInArea<IInAppNavigationViewModel, InAppNavigationView>(areaId, activate,
                showOnlyIfAreaPrepared,
                _inAppNavigationViewModelFactory,
                (model) => model.Initialize(areaId));
        }

        public async Task ShowAppAlreadyLaunchedScreen(UiKey areaId, string appKey, bool activate,
            bool showOnlyIfAreaPrepared = false)
        {
            Log.Info($"{nameof(ShowAppAlreadyLaunchedScreen)}({areaId})");
            await CreateViewInArea<IAppAlreadyRunningScreenViewModel, AppAlreadyRunningScreenView>(areaId, activate,
                showOnlyIfAreaPrepared,
                _appAlreadyRunningScreenViewModelFactory,
                (model) => model.Initialize(appKey));
        }

        /// <summary>
        /// Of the four screens, only this one forwards a PlaceHolderContext to the remote
        /// controller.
        /// </summary>
        public async Task ShowInsufficientPermissionScreen(UiKey areaId, string appKey, bool activate,
            PlaceHolderContext placeHolderContext,
            bool showOnlyIfAreaPrepared = false)
        {
            Log.Info($"{nameof(ShowInsufficientPermissionScreen)}({areaId})");
            await CreateViewInArea<IInsufficientPermissionScreenViewModel, InsufficientPermissionScreenView>(areaId,
                activate, showOnlyIfAreaPrepared,
                _insufficientPermissionScreenModelFactory,
                (model) => model.Initialize(appKey), placeHolderContext);
        }

        /// <summary>
        /// Unlike the other screens, showOnlyIfAreaPrepared has no default here; onClosed is
        /// attached to the controller's Closed event.
        /// </summary>
        public async Task ShowSessionExpiredScreen(UiKey areaId, string userName, Action restart, Action onClosed,
            bool activate,
            bool showOnlyIfAreaPrepared)
        {
            Log.Info($"{nameof(ShowSessionExpiredScreen)}({areaId})");
            await CreateViewInArea<ISessionExpiredScreenViewModel, SessionExpiredScreenView>(areaId, activate,
                showOnlyIfAreaPrepared,
                _sessionExpiredScreenViewModelFactory,
                (model) => model.Initialize(userName, restart), onClosed: onClosed);
        }

        /// <summary>
        /// The constraints allow the view model to be handed to the controller as an IDisposable,
        /// and let the view be built with new VType().
        /// </summary>
        private async Task CreateViewInArea<VMType, VType>(UiKey areaId, bool activate, bool showOnlyIfAreaPrepared,
            Func<VMType> viewModelFactory, Action<VMType> initializer,
            PlaceHolderContext placeHolderContext = null, Action onClosed = null)
            where VMType : IDisposable where VType : UserControl, new()
        {
            // WPF controls are bound to the thread that creates them, so all construction and
            // wiring happens inside this call.
            await TaskHelper.RunInMainContext(() =>
            {
                var viewModel = viewModelFactory();
                // The initializer runs before the view exists, so the view receives an already
                // initialized model as its DataContext.
                initializer?.Invoke(viewModel);
                var view = new VType();
                view.DataContext = viewModel;
                var remoteController = _remoteControllerFactory();
                // The controller receives the area, the view and its model, plus the prepared-only
                // flag and the optional context supplied by the caller.
                remoteController.Initialize(areaId, view, viewModel, showOnlyIfAreaPrepared,
                    placeHolderContext);
                if (activate)
                    remoteController.Activate();
                // Only the session-expired screen passes onClosed; for the other screens nothing
                // is subscribed to Closed.
                if (onClosed != null)
                    remoteController.Closed += onClosed;
            });
            await TaskHelper.CompletedTask;
        }
    }
}
