/*
 * Presents one app as a tile. Refresh copies the app's fields onto the tile and builds its context
 * menu from them. The commands call the launch, launch-as, secondary-login, repair, My Apps, help
 * and location services, most of them resolved through factories on each use. The tile context
 * supplies the analytics category, launch referrer, optional area and a before-launch hook. Cache
 * updates for the same app key and any secondary-login change are marshalled to the main context
 * and rerun Refresh, and Dispose detaches the tile from both caches.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;
using BrariVan.Toolbar.Foundation.UI.IconService;
using BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation;
using BrariVan.Toolbar.Foundation.UI.MyApps.Location;
using BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    /// <summary>
    /// The live tile of one app (My Apps, favourites, in-app navigation). Launch starts the app
    /// through the launch service (into the tile's area first when the tile sits in one); its menu
    /// offers launch, launch as one of the secondary logins or a new one, the app's locations (and a
    /// new custom one), adding to or removing from My Apps, launch on startup, repair, more info and
    /// help. The tile follows the apps cache and the secondary logins until disposed.
    /// </summary>
    internal class AppIconViewModel : AppIconViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger<AppIconViewModel>();

        /// <summary>
        /// Supplies the analytics category, launch referrer, optional target area and before-launch
        /// handler, which differ by where the tile is shown.
        /// </summary>
        private readonly IAppIconContext _appIconContext;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private readonly Func<ILaunchService> _launchServiceFactory;
        private readonly Func<ILaunchAsService> _launchAsServiceFactory;
        private readonly Func<IIconService> _iconServiceFactory;
        private readonly Func<IRepairService> _appRepairServiceFactory;
        private readonly IAppsCache _appsCache;
        private readonly ISecondaryLoginCache _secondaryLoginCache;
        private readonly IDialogService _dialogService;
        private readonly ILoginItemViewModelFactory _loginItemViewModelFactory;
        private readonly ILocationDialogViewModelFactory _locationDialogViewModelFactory;
        private readonly ILocationViewModelFactory _locationViewModelFactory;
        private readonly Func<ISecondaryLoginService> _secondaryLoginProviderFactory;
        private readonly ICommandLineArguments _arguments;
        private readonly Func<IIntegratedAppLaunchService> _integratedAppLauncherFactory;
        private readonly ILayoutController _layoutController;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IActionWithAnalyticFactory _actionWithAnalyticFactory;
        private readonly IMyAppsService _myAppsService;
        private readonly IHelpServiceAdapter _helpServiceAdapter;
        private readonly IWorkspaceManager _workspaceManager;
        private readonly bool _helpCenterEnabled;
        /// <summary>
        /// Replaced by OnAppUpdated when the cache reports a newer copy of the same app; every
        /// other member reads it through App.
        /// </summary>
        private IToolbarApp _app;
        /// <summary>
        /// Kept with its concrete type so SetLaunching can raise CanExecuteChanged.
        /// </summary>
        private readonly AwaitableActionCommand _launchCommand;
        private IPresentableAppImageViewModel _icon;
        private ImageSource _screenshot;
        /// <summary>
        /// Set on the first Screenshot read, so the screenshot is requested at most once per tile,
        /// even if that request fails.
        /// </summary>
        private bool _screenshotRequested;

        public AppIconViewModel(
            IToolbarApp toolbarApp,
            IAppIconContext appIconContext,
            Func<IUserMessageService> userMessageServiceFactory,
            Func<ILaunchService> launchServiceFactory,
            Func<ILaunchAsService> launchAsServiceFactory,
            Func<IIconService> iconServiceFactory,
            Func<IRepairService> appRepairServiceFactory,
            IAppsCache appsCache,
            ISecondaryLoginCache secondaryLoginCache,
            IDialogService dialogService,
            IToolbarContext toolbarContext,
            ILoginItemViewModelFactory loginItemViewModelFactory,
            ILocationDialogViewModelFactory locationDialogViewModelFactory,
            ILocationViewModelFactory locationViewModelFactory,
            Func<ISecondaryLoginService> secondaryLoginProviderFactory,
            ICommandLineArguments arguments,
            Func<IIntegratedAppLaunchService> integratedAppLauncherFactory,
            ILayoutController layoutController,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IActionWithAnalyticFactory actionWithAnalyticFactory,
            IMyAppsService myAppsService,
            IHelpServiceAdapter helpServiceAdapter,
            IWorkspaceManager workspaceManager,
            bool helpCenterEnabled,
            AppCategory category)
        {
            _app = toolbarApp;
            _appIconContext = appIconContext;
            _userMessageServiceFactory = userMessageServiceFactory;
            _launchServiceFactory = launchServiceFactory;
            _launchAsServiceFactory = launchAsServiceFactory;
            _iconServiceFactory = iconServiceFactory;
            _appRepairServiceFactory = appRepairServiceFactory;
            _appsCache = appsCache;
            _secondaryLoginCache = secondaryLoginCache;
            _dialogService = dialogService;
            _loginItemViewModelFactory = loginItemViewModelFactory;
            _locationDialogViewModelFactory = locationDialogViewModelFactory;
            _locationViewModelFactory = locationViewModelFactory;
            _secondaryLoginProviderFactory = secondaryLoginProviderFactory;
            _arguments = arguments;
            _integratedAppLauncherFactory = integratedAppLauncherFactory;
            _layoutController = layoutController;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _actionWithAnalyticFactory = actionWithAnalyticFactory;
            _myAppsService = myAppsService;
            _helpServiceAdapter = helpServiceAdapter;
            _workspaceManager = workspaceManager;
            _helpCenterEnabled = helpCenterEnabled;
            Category = category;

            // Launch is wrapped so that a "Launch App" feature event is reported with it. The
            // command is enabled only while CanLaunch holds.
            _launchCommand = new AwaitableActionCommand(
                _actionWithAnalyticFactory.WrapFuncWithAnalyticReport(Launch, () => Event("Launch App")), () => CanLaunch);
            LaunchCommand = _launchCommand;
            LaunchAsCommand = new AwaitableActionCommand<ILoginItemViewModel>(LaunchAs);
            NewLoginCommand = new AwaitableActionCommand(NewLogin);
            ShowMoreInfoCommand = new AwaitableActionCommand(ShowMoreInfo);
            // Delete and Repair act on App as it is when they run, so an app swapped in by an
            // update is the one used.
            DeleteCommand = new AwaitableActionCommand(() => _appRepairServiceFactory().RemoveAndShowProgress(App));
            SwitchLaunchOnStartupCommand = new ActionCommand(SwitchLaunchOnStartup);
            AddToMyAppsCommand = new AwaitableActionCommand(() => SetInMyApps(true));
            RemoveFromMyAppsCommand = new AwaitableActionCommand(() => SetInMyApps(false));
            // Activates the workspace window whose UiKey the view passes in.
            OpenViewCommand = new ActionCommand<UiKey>(windowId => _workspaceManager.ActivateWindow(windowId));
            RepairCommand = new AwaitableActionCommand(() => _appRepairServiceFactory().RepairAndShowProgress(App));
            HelpCommand = new AwaitableActionCommand(OpenHelp);
            AddLocationCommand = new AwaitableActionCommand(AddLocation);

            // Refresh runs before the subscriptions, so the tile and its menu are complete before
            // any update can arrive.
            Refresh();
            _appsCache.UpdatedApp += OnAppUpdated;
            _secondaryLoginCache.SecondaryLoginCollectionUpdated += OnSecondaryLoginsUpdated;
        }

        public override IToolbarApp App => _app;

        public override string AppVersion => App.Version;

        /// <summary>
        /// True if custom locations are allowed or the app has more than one location; a null
        /// Locations counts as none. For example, one location and no custom support gives false,
        /// and the menu gets no Locations entry.
        /// </summary>
        public override bool IsLocationChangeable => App.SupportCustomLocations || (App.Locations?.Length ?? 0) > 1;

        /// <summary>
        /// Read from the icon service when the view first shows the tile.
        /// </summary>
        public override IPresentableAppImageViewModel Icon =>
            _icon ?? (_icon = PresentableAppImageViewModel.BuildWithoutBadge(_iconServiceFactory().GetAppImage(App.AppId)));

        /// <summary>
        /// Fetched from the icon service on the first read; the tile announces it once it arrives.
        /// </summary>
        public override ImageSource Screenshot
        {
            get
            {
                // Later reads return whatever has loaded so far, which stays null until the load
                // finishes.
                if (_screenshotRequested)
                    return _screenshot;
                // The flag is set before the load starts, so a read made while the load runs does
                // not start a second one.
                _screenshotRequested = true;
                TaskHelper.IgnoreAwait(LoadScreenshot(), Log, "Failed to load the screenshot of {0}", App.AppKey);
                return null;
            }
        }

        private async Task LoadScreenshot()
        {
            _screenshot = await _iconServiceFactory().GetAppScreenshot(App.AppId);
            // Raised after the field is set, so the view's re-read finds the loaded image.
            OnPropertyChanged(nameof(Screenshot));
        }

        /// <summary>
        /// False while a launch from this tile is running, which also keeps a second click from
        /// launching again.
        /// </summary>
        public override bool CanLaunch => App.AllowLaunch && !IsLaunching;

        public override bool SuppressAutoLaunch => _arguments.SuppressAutoLaunch;

        public override bool IsHelpCenterAvailable => _helpCenterEnabled;

        public IAsyncCommand RepairCommand { get; }

        public IAsyncCommand HelpCommand { get; }

        public IAsyncCommand AddLocationCommand { get; }

        /// <summary>
        /// Builds a feature-usage event from the context's analytics category, the given action and
        /// the app key.
        /// </summary>
        private IAutopushEventDto Event(string action) =>
            FeatureUsageEvent.Create(_appIconContext.AnalyticsCategory, action, App.AppKey);

        private LaunchReferrer Referrer => _appIconContext.LaunchReferrer;

        private void OnAppUpdated(IToolbarApp app)
        {
            // Updates for other apps, and null updates, are ignored. The key is compared with the
            // tile's current app.
            if (app?.AppKey != App.AppKey)
                return;
            // The swap and Refresh run on the main context. App and CanLaunch are raised here
            // explicitly because Refresh does not announce them.
            TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() =>
            {
                _app = app;
                Refresh();
                OnPropertyChanged(nameof(App));
                OnPropertyChanged(nameof(CanLaunch));
            }), Log, "Failed to refresh the tile of {0}", app.AppKey);
        }

        private void OnSecondaryLoginsUpdated()
        {
            // Any change to the secondary logins rebuilds the whole tile on the main context, the
            // launch-as menu included.
            TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(Refresh), Log, "Failed to refresh the logins of {0}", App.AppKey);
        }

        /// <summary>
        /// Copies the app's state onto the tile and rebuilds its locations, logins and menu.
        /// </summary>
        private void Refresh()
        {
            Name = App.Name;
            DisplayName = App.DisplayName;
            Description = App.Description;
            SearchText = App.DisplayName;
            DefaultLocationName = App.DefaultLocationName;
            Position = App.Position;
            IsShortcut = App.IsShortcut;
            IsFeatured = App.IsFeatured;
            LaunchOnStartup = App.LaunchOnStartup;
            IsInMyApps = App.IsVisibleInMyApps;
            SupportMenuVisible = App.CanRepairApp;

            // Null location arrays count as empty, and each location gets its own view model bound
            // to this app.
            PredefinedLocations = (App.PredefinedLocations ?? new AppLocation[0]).Select(l => _locationViewModelFactory.Create(App, l)).ToArray();
            CustomLocations = (App.CustomLocations ?? new AppLocation[0]).Select(l => _locationViewModelFactory.Create(App, l)).ToArray();

            // Apps without secondary-login support get no logins, so neither list nor the Launch
            // as menu shows any.
            var logins = App.SupportsSecondaryLogin ? _secondaryLoginCache.GetAll() : new ILoginItem[0];
            SecondaryLogins = logins.Select(_loginItemViewModelFactory.Create).ToArray();
            // The linked list is a subset of the same logins, each wrapped in a separate view
            // model of its own.
            LinkedSecondaryLogins = logins.Where(l => l.IsLinked).Select(_loginItemViewModelFactory.Create).ToArray();

            // Built last because the menu reads the locations, logins and flags set above.
            ContextMenu = BuildContextMenu();
        }

        private IContextMenuRoot BuildContextMenu()
        {
            // The root item is Launch, enabled according to CanLaunch as it stands when the menu
            // is built.
            var root = new ContextMenuRoot(new ContextMenuCommand("Launch", "Launch", LaunchCommand, CanLaunch));

            if (App.SupportsSecondaryLogin)
            {
                // One entry per secondary login, keyed "LaunchAs" plus the login's name, each
                // running LaunchAsCommand with that login. "New login..." always ends the list.
                var logins = SecondaryLogins
                    .Select(login => (IContextMenuItem)new ContextMenuCommand("LaunchAs" + login.Name, login.Name,
                        new AwaitableActionCommand(() => LaunchAsCommand.ExecuteAsync(login))))
                    .Concat(new[] { new ContextMenuCommand("NewLogin", "New login...", NewLoginCommand) });
                root.AddChild(new ContextMenuCommand("LaunchAs", "Launch as", children: logins));
            }

            if (IsLocationChangeable)
            {
                // Predefined locations come before custom ones, each a checkbox that is checked on
                // the current default. "Add location..." is appended only when custom locations
                // are supported.
                var locations = PredefinedLocations.Concat(CustomLocations)
                    .Select(location => (IContextMenuItem)new ContextMenuCheckboxCommand("Location" + location.Name, location.Name,
                        location.ChangeDefaultLocationCommand, location.IsDefault))
                    .ToList();
                if (App.SupportCustomLocations)
                    locations.Add(new ContextMenuCommand("AddLocation", "Add location...", AddLocationCommand));
                root.AddChild(new ContextMenuCommand("Locations", "Locations", children: locations));
            }

            root.AddChild(new ContextMenuSeparator());
            // Exactly one of Add to My Apps or Remove from My Apps is shown, chosen by IsInMyApps.
            root.AddChild(IsInMyApps
                ? new ContextMenuCommand("RemoveFromMyApps", "Remove from My Apps", RemoveFromMyAppsCommand)
                : new ContextMenuCommand("AddToMyApps", "Add to My Apps", AddToMyAppsCommand));
            if (App.SupportsLaunchOnStartup)
                root.AddChild(new ContextMenuCheckboxCommand("LaunchOnStartup", "Launch on startup", SwitchLaunchOnStartupCommand, LaunchOnStartup));
            if (SupportMenuVisible)
                root.AddChild(new ContextMenuCommand("Repair", "Repair", RepairCommand));
            // More info needs a non-empty MoreInfoUrl. Repair above follows SupportMenuVisible,
            // which Refresh copies from CanRepairApp.
            if (!string.IsNullOrEmpty(App.MoreInfoUrl))
                root.AddChild(new ContextMenuCommand("MoreInfo", "More info", ShowMoreInfoCommand));
            if (IsHelpCenterAvailable)
                root.AddChild(new ContextMenuCommand("Help", "Help", HelpCommand));
            return root;
        }

        /// <summary>
        /// A tile in an area puts the app in that area before launching it there.
        /// </summary>
        private async Task Launch()
        {
            // Checked again here because the command can still be run while a launch is under way
            // or while the app disallows launching.
            if (!CanLaunch)
                return;

            // The context's hook runs before the tile is marked as launching.
            _appIconContext.BeforeLaunchActionHandler?.Invoke();
            SetLaunching(true);
            try
            {
                var parameters = new LaunchParameters(Referrer);
                // Only a UiKey area leads here; without one, the app launches with just the
                // referrer. With an area, the app is first placed in it, and the launch targets
                // that prepared area with the area's key as the instance id.
                if (_appIconContext.AreaId is UiKey areaId)
                {
                    _layoutController.PopulateAreaWithApp(areaId, App.AppKey);
                    parameters = new LaunchParameters(Referrer, appInstanceId: areaId.ToString(), launchInPreparedArea: true);
                }

                // A launch error comes back as a value and is only logged as a warning. The
                // finally block clears the launching state whether the launch returns or throws.
                var error = await _launchServiceFactory().LaunchAppWithErrorHandling(App, parameters);
                if (error != null)
                    Log.Warn($"Launch of '{App.AppKey}' failed", error);
            }
            finally
            {
                SetLaunching(false);
            }
        }

        private void SetLaunching(bool launching)
        {
            IsLaunching = launching;
            // The CanLaunch binding and the command's enabled state both have to be told, since
            // neither follows IsLaunching on its own.
            OnPropertyChanged(nameof(CanLaunch));
            _launchCommand.RaiseCanExecuteChanged();
        }

        private Task LaunchAs(ILoginItemViewModel login)
        {
            // The analytics event is queued before the launch, so it is sent whatever the launch's
            // result.
            _autopushAnalyticServiceClient.EnqueueEventPublish(Event("Launch App As"));
            return login.LaunchApp(App, Referrer);
        }

        /// <summary>
        /// Signs in a new secondary login and launches the app under it; a sign-in the user drops
        /// launches nothing.
        /// </summary>
        private async Task NewLogin()
        {
            // When LoginSafe returns null the method ends here. Otherwise the app launches under
            // that session with the tile's referrer.
            var session = await _secondaryLoginProviderFactory().LoginSafe(App);
            if (session == null)
                return;

            await _launchAsServiceFactory().LaunchAppAs(App, Referrer, session);
        }

        private async Task ShowMoreInfo()
        {
            var error = await _integratedAppLauncherFactory().LaunchAppInfo(Referrer, App);
            // An error is logged and then shown to the user as ErrorOnShowAppInfo with the app's
            // display name.
            if (error != null)
            {
                Log.Warn($"Failed to show the info of '{App.AppKey}'", error);
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnShowAppInfo, App.DisplayName);
            }
        }

        private void SwitchLaunchOnStartup()
        {
            // Flips the tile's current flag, writes it to the apps cache and then updates the
            // tile. For example, true becomes false and "Launch On Startup Off" is reported.
            var launchOnStartup = !LaunchOnStartup;
            _appsCache.SetLaunchOnStartup(App.AppKey, launchOnStartup);
            LaunchOnStartup = launchOnStartup;
            _autopushAnalyticServiceClient.EnqueueEventPublish(Event(launchOnStartup ? "Launch On Startup On" : "Launch On Startup Off"));
        }

        private async Task SetInMyApps(bool add)
        {
            try
            {
                var app = await _myAppsService.AddOrRemoveFromMyApps(App.AppKey, add);
                // Uses the returned app's My Apps flag, or the requested value when the service
                // returns null. For example, an add with a null result leaves IsInMyApps true.
                IsInMyApps = app?.IsVisibleInMyApps ?? add;
                _autopushAnalyticServiceClient.EnqueueEventPublish(Event(add ? "Add To My Apps" : "Remove From My Apps"));
            }
            catch (Exception e)
            {
                // On failure IsInMyApps keeps its value, no analytics event is sent and the error
                // is only logged.
                Log.Error($"Failed to {(add ? "add" : "remove")} '{App.AppKey}' {(add ? "to" : "from")} my apps", e);
            }
        }

        private Task OpenHelp() => _helpServiceAdapter.OpenArticle(App.AppKey);

        private async Task AddLocation()
        {
            // Only a dialog result of true is logged. The tile's location lists change only when
            // Refresh runs again.
            if (await _dialogService.ShowDialog(_locationDialogViewModelFactory.CreateNew(App)) == true)
                Log.Info($"Custom location added to '{App.AppKey}'");
        }

        public override void Dispose()
        {
            // Detaching both handlers ends the refreshes; until then the caches hold references to
            // the tile through them.
            _appsCache.UpdatedApp -= OnAppUpdated;
            _secondaryLoginCache.SecondaryLoginCollectionUpdated -= OnSecondaryLoginsUpdated;
        }
    }
}
