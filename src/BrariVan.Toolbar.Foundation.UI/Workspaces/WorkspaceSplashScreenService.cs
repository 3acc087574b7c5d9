/*
 * Shows a loading splash screen for an app launch inside the area that the launch message maps to.
 * Unless the message says to skip it, the area is first prepared by opening a new workspace window
 * sized from the launch details. A progress view model and its view are then built on the main
 * context and handed to a remote view controller, whose Close is called by the view model's Close
 * event. The view model, linked to the controller as its window context, is returned so the caller
 * can report progress and close the splash.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.UI.IconService;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal class WorkspaceSplashScreenService : IWorkspaceSplashScreenService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WorkspaceSplashScreenService));

        private readonly IIconService _iconService;
        private readonly IWorkspaceManager _workspaceManager;
        private readonly IMagnetoAppLaunchMessageToAreaIdConverter _messageToAreaIdConverter;
        private readonly Func<IRemoteViewController> _remoteControllerFactory;
        private readonly Func<ILoadingProgressViewModel> _progressViewModelFactory;
        private readonly IDesktopShellMissionControl _desktopShellMissionControl;

        public WorkspaceSplashScreenService(
            Func<IRemoteViewController> remoteControllerFactory,
            Func<ILoadingProgressViewModel> progressViewModelFactory,
            IIconService iconService,
            IWorkspaceManager workspaceManager,
            IMagnetoAppLaunchMessageToAreaIdConverter messageToAreaIdConverter,
            IDesktopShellMissionControl desktopShellMissionControl)
        {
            _remoteControllerFactory = remoteControllerFactory;
            _progressViewModelFactory = progressViewModelFactory;
            _iconService = iconService;
            _workspaceManager = workspaceManager;
            _messageToAreaIdConverter = messageToAreaIdConverter;
            _desktopShellMissionControl = desktopShellMissionControl;
        }

        public async Task<ISplashScreenProgressTracker> ShowSplashScreen(IMagnetoAppLaunchMessage launchMessage)
        {
            var areaId = _messageToAreaIdConverter.Convert(launchMessage);
            Log.Info($"ShowSplashScreen for {launchMessage.AppKey} in {areaId}");

            if (!launchMessage.SkipAreaPreparation())
            {
                await PrepareArea(areaId, launchMessage);
            }

            var progressViewModel = _progressViewModelFactory();

            // The icon is looked up by app ID, while the title comes straight from the message.
            progressViewModel.Icon = _iconService.GetAppImage(launchMessage.AppId).Image;
            progressViewModel.Title = launchMessage.Title;

            IRemoteViewController remoteController = null;

            // View creation, controller creation and Initialize all run on the main context, since
            // the view is a WPF control; remoteController is assigned inside and read only after
            // the await completes.
            await TaskHelper.RunInMainContext(
                () =>
                {
                    var view = new WorkspaceSplashScreenView
                    {
                        DataContext = progressViewModel
                    };

                    remoteController = _remoteControllerFactory();
                    progressViewModel.Close += () => remoteController.Close();
                    // The flag is passed as false here whether or not PrepareArea ran.
                    remoteController.Initialize(areaId, view, null, showOnlyIfAreaPrepared: false, null);
                });

            IWindowContextReference windowContext = remoteController;
            progressViewModel.SetWindowContext(windowContext);

            return progressViewModel;
        }

        private async Task PrepareArea(UiKey areaId, IMagnetoAppLaunchMessage launchMessage)
        {
            Log.Debug($"Prepare area {areaId}");

            var details = launchMessage.MagnetoAppLaunchDetails;
            // The window is 10 wider and 30 taller than the app's initial size; for example, 800
            // by 600 becomes 810 by 630.
            var windowSize = new Size
            {
                Width = details.InitialWidth + 10,
                Height = details.InitialHeight + 30
            };

            // Waits for the desktop shell to finish initializing before opening the window.
            await _desktopShellMissionControl.Initialized;

            // The referrer is always Toolbar; the maximized and topmost states come from the
            // launch message.
            await _workspaceManager.OpenNewWindow(
                areaId,
                windowSize,
                launchMessage.Title,
                LaunchReferrer.Toolbar,
                launchMessage.AppKey,
                details.IsInitiallyMaximized,
                launchMessage.IsTopmost);
        }
    }
}
