/*
 * Turns each secondary login into a row view model that can launch apps under that login, open an
 * edit dialog, or delete it after confirmation. The factory caches one view model per login item
 * and hands each the shared cache, services and factories. Launching picks a session in order: a
 * session-less launch when the toolbar is not SAML-authenticated, the primary session when the
 * login matches its user, the item's cached session if it is still fresh and strong enough, and
 * otherwise a new secondary login. A session found this way is complemented, stored back in the
 * cache and passed to the launch service through TaskHelper.RunOnThreadPool.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using System.Threading;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    internal sealed class LoginItemViewModelFactory : ILoginItemViewModelFactory
    {
        readonly ISecondaryLoginCache _secondaryLoginCache;
        readonly IEditLoginItemDialogViewModelFactory _editLoginItemDialogViewModelFactory;
        readonly Func<IUserMessageService> _userMessageServiceFactory;
        readonly Func<ILaunchAsService> _launchAsServiceFactory;
        readonly Func<ISecondaryLoginService> _secondaryLoginProviderFactory;
        readonly IDialogService _dialogService;
        readonly IToolbarContext _toolbarContext;
        readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        readonly IFeatureFlagManager _featureFlagManager;
        readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        readonly ISamlComplementer _samlComplementer;
        /// <summary>
        /// Keyed by ILoginItem equality, so repeated Create calls for the same item return the same
        /// view model and the same commands.
        /// </summary>
        readonly ConcurrentDictionary<ILoginItem, ILoginItemViewModel> _createdItemsCache = new ConcurrentDictionary<ILoginItem, ILoginItemViewModel>();

        public LoginItemViewModelFactory(
            ISecondaryLoginCache secondaryLoginCache, 
            IEditLoginItemDialogViewModelFactory editLoginItemDialogViewModelFactory, 
            Func<IUserMessageService> userMessageServiceFactory, 
            Func<ILaunchAsService> launchAsServiceFactory, 
            Func<ISecondaryLoginService> secondaryLoginProviderFactory, 
            IDialogService dialogService, 
            IToolbarContext toolbarContext, 
            IRequiredAuthenticationProvider requiredAuthenticationProvider, 
            IFeatureFlagManager featureFlagManager, 
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient, 
            ISamlComplementer samlComplementer)
        {
            _secondaryLoginCache = secondaryLoginCache;
            _editLoginItemDialogViewModelFactory = editLoginItemDialogViewModelFactory;
            _userMessageServiceFactory = userMessageServiceFactory;
            _launchAsServiceFactory = launchAsServiceFactory;
            _secondaryLoginProviderFactory = secondaryLoginProviderFactory;
            _dialogService = dialogService;
            _toolbarContext = toolbarContext;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _samlComplementer = samlComplementer;
        }

        /// <summary>
        /// GetOrAdd may run CreateCore more than once when two threads race on a new item, but only
        /// one result is stored and returned to both callers.
        /// </summary>
        public ILoginItemViewModel Create(ILoginItem loginItem) => _createdItemsCache.GetOrAdd(loginItem, CreateCore);

        /// <summary>
        /// The user message and launch services are resolved from their factories once per new view
        /// model, while the secondary login service factory is passed on and only called when a
        /// login is actually needed.
        /// </summary>
        private ILoginItemViewModel CreateCore(ILoginItem loginItem) => new LoginItemViewModel(
            _secondaryLoginCache, _secondaryLoginProviderFactory,
            _editLoginItemDialogViewModelFactory, _userMessageServiceFactory.Invoke(), _dialogService, _launchAsServiceFactory.Invoke(), 
            _toolbarContext, loginItem, _requiredAuthenticationProvider, _featureFlagManager, _autopushAnalyticServiceClient, _samlComplementer);
    }

    internal class LoginItemViewModel : NotifyPropertyChanged, ILoginItemViewModel
    {
        private readonly ISecondaryLoginCache _secondaryLoginCache;
        private readonly ILoginItem _loginItem;
        private readonly IToolbarContext _toolbarContext;
        private readonly ILaunchAsService _launchAsService;
        private readonly IUserMessageService _userMessageService;
        private readonly IDialogService _dialogService;
        private readonly ActionCommand _editCommand;
        private readonly AwaitableActionCommand _deleteCommand;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ISamlComplementer _samlComplementer;
        private readonly Func<ISecondaryLoginService> _secondaryLoginServiceFactory;
        private readonly IEditLoginItemDialogViewModelFactory _editLoginItemDialogViewModelFactory;
        private static readonly ILog Log = LogManager.GetLogger<LoginItemViewModel>();

        /// <summary>
        /// Safety margin: a cached session whose expiry is less than this far away is treated as
        /// unusable and replaced by a fresh login.
        /// </summary>
        public static readonly TimeSpan SessionExpirationShift = TimeSpan.FromMinutes(15);

        public LoginItemViewModel(ISecondaryLoginCache secondaryLoginCache, Func<ISecondaryLoginService> secondaryLoginServiceFactory,
            IEditLoginItemDialogViewModelFactory editLoginItemDialogViewModelFactory, IUserMessageService userMessageService,
            IDialogService dialogService, ILaunchAsService launchAsService, IToolbarContext toolbarContext, ILoginItem loginItem,
            IRequiredAuthenticationProvider requiredAuthenticationProvider, IFeatureFlagManager featureFlagManager,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient, ISamlComplementer samlComplementer)
        {
            _secondaryLoginCache = secondaryLoginCache;
            _secondaryLoginServiceFactory = secondaryLoginServiceFactory;
            _editLoginItemDialogViewModelFactory = editLoginItemDialogViewModelFactory;
            _userMessageService = userMessageService;
            _dialogService = dialogService;
            _loginItem = loginItem;
            _toolbarContext = toolbarContext;
            _launchAsService = launchAsService;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _samlComplementer = samlComplementer;

            // Edit and delete are only enabled while the toolbar is SAML-authenticated; whether
            // the row may be edited at all is exposed separately through AllowEdit.
            _editCommand = new ActionCommand(LaunchEdit, () => _toolbarContext.AuthenticatedWithSaml);
            _deleteCommand = new AwaitableActionCommand(LaunchDelete, () => _toolbarContext.AuthenticatedWithSaml);
        }

        public String Name => _loginItem.Name;

        /// <summary>
        /// Linked logins are reported as not editable.
        /// </summary>
        public Boolean AllowEdit => !_loginItem.IsLinked;

        public ICommand EditCommand => _editCommand;

        public ICommand DeleteCommand => _deleteCommand;

        private async Task LaunchDelete()
        {
            Log.InfoFormat("Launch delete user name '{0}'", Name);

            // The prompt shows the masked name. Only the primary button deletes; any other result
            // just logs the rejection and leaves the cache untouched.
            if (await _userMessageService.Show(UserMessageType.ConfirmationOnDeleteSecondaryLogin, WebssoIdMasker.MaskWebSsoId(Name)) == PopupResult.PrimaryButton)
            {
                Log.InfoFormat("User confirmed deleting user name '{0}'", Name);
                // The analytics event is queued before the cache deletion, so it is already queued
                // even if the deletion throws.
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    GenericFeatureEvents.FeatureUsageEvent.Create(GenericFeatureEvents.FeatureCategories.SecondaryLogins, "Delete", "Secondary Login"));

                _secondaryLoginCache.DeleteSecondaryLogin(_loginItem);
            }
            else
            {
                Log.InfoFormat("User rejected deleting user name '{0}'", Name);
            }
        }

        private void LaunchEdit()
        {
            Log.InfoFormat("Launch edit user name '{0}'", Name);
            // Renaming and saving are left to the dialog view model, which writes to the cache
            // itself; nothing here reads the dialog's result.
            var editLoginDialog = _editLoginItemDialogViewModelFactory.Create(_loginItem);
            _dialogService.ShowDialog(editLoginDialog);
        }

        public async Task LaunchApp(IToolbarApp app, LaunchReferrer launchReferrer)
        {
            Log.InfoFormat("Launch application '{0}' under '{1}'", app.Name, Name);
            // Without SAML there is no secondary sign-in: the app is launched with a session
            // object built only from the login name.
            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                var webSsoLessSession = new WebSSOLessSession(Name);
                await LaunchApplicationAsync(app, launchReferrer, webSsoLessSession);
                return;
            }

            // The primary session is reused when its user login matches this item's name ignoring
            // case, so no second sign-in is made for the same account.
            if (_toolbarContext.Session != null && String.Equals(_loginItem.Name, _toolbarContext.Session.UserLogin, StringComparison.InvariantCultureIgnoreCase))
            {
                await LaunchApplicationAsync(app, launchReferrer, _toolbarContext.Session);
                return;
            }

            RequiredAuthentication requiredAuthentication = app.RequiredAuthentication;
            // With the flag on and the primary session signed in with two factors, the app's
            // strength requirement is dropped for this launch. The flag defaults to off if flags
            // are not yet initialized.
            if (_featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.secondary.suppress.twofa", false) &&
                _toolbarContext.Session != null && _requiredAuthenticationProvider.Matches(RequiredAuthentication.TwoFA, _toolbarContext.Session.LoginType))
            {
                requiredAuthentication = RequiredAuthentication.Any;
            }

            ISession session = _loginItem.Session;
            // Reuse the cached session unless it is missing, expires within
            // SessionExpirationShift, or its login type does not meet the possibly relaxed
            // requirement. Example: 10 minutes left gives 10 < 15 and forces a new login; an
            // already expired session gives a negative difference and does too.
            if (session == null || session.ExpiryDateUtc - DateTime.UtcNow < SessionExpirationShift || !_requiredAuthenticationProvider.Matches(requiredAuthentication, session.LoginType))
            {
                // A service is taken from the factory for each login; the call cannot be cancelled
                // from here because it gets CancellationToken.None.
                session = await _secondaryLoginServiceFactory().LoginSafe(app, _loginItem.Name, _loginItem.IsLinked, CancellationToken.None);
            }

            // A null session means no sign-in happened, so the launch is dropped with only a log
            // entry and no user message.
            if (session != null)
            {
                session = await _samlComplementer.Complement(session, CancellationToken.None);
                // The complemented session is cached before launching, so it stays available for
                // later launches even if this launch fails.
                _secondaryLoginCache.AddOrUpdateSecondaryLogin(session);
                await LaunchApplicationAsync(app, launchReferrer, session);
            }
            else
            {
                Log.InfoFormat("Not authenticated under user '{0}', is linked login: {1}. Cancel launch", Name, _loginItem.IsLinked);
            }
        }

        private async Task LaunchApplicationAsync(IToolbarApp app, LaunchReferrer launchReferrer, ISession session)
        {
            try
            {
                Log.InfoFormat("Actually launching application '{0}' under '{1}'", app.Name, Name);
                // The launch call is awaited, so an exception it raises lands in the catch below
                // rather than being lost.
                await TaskHelper.RunOnThreadPool(() => _launchAsService.LaunchAppAs(app, launchReferrer, session));
            }
            catch (Exception ex)
            {
                // Every launch error is logged and shown to the user as a launch error naming the
                // app's display name, then swallowed, so LaunchApp completes normally.
                Log.ErrorFormat("Exception during launching app '{0}'", ex, app);
                await _userMessageService.Show(UserMessageType.ErrorOnLaunchApp, app.DisplayName);
            }
        }
    }
}
