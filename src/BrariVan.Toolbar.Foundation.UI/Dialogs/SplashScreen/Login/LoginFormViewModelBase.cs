/*
 * An abstract view model for a splash-screen login form. It collects a username and password
 * through a credential control, hands the resulting credential to an awaiting caller, shows one
 * notification at a time for errors, warnings and messages, and exposes link commands that open
 * support pages and report analytics. A caller awaits GetLoginAttemptFromUser, which the login
 * command or an automation provider completes. The caller then reports the outcome through
 * SetBusinessError, SetTechnicalError or SetMessage, and must call LoginAttemptHandled before
 * awaiting the next attempt. Derived classes supply the button actions and the password label and
 * watermark.
 */
using System;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Scaffolding;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;

internal abstract class LoginFormViewModelBase : ViewModelBase, ILoginFormViewModel
{
    /// <summary>
    /// Completed once per attempt by OnLogin. A completed source cannot be completed again, so
    /// LoginAttemptHandled swaps in a fresh one before the next attempt.
    /// </summary>
    private TaskCompletionSource<NetworkCredential> _loginResultCompletionSource = new TaskCompletionSource<NetworkCredential>();
    protected ILog Log = LogManager.GetLogger<LoginFormViewModelBase>();
    /// <summary>
    /// Created once and filled later by SetCloseRequestHandler. Derived classes read it through
    /// CloseRequestHandler, so a handler set after construction is still seen.
    /// </summary>
    private readonly CloseRequestHandlerHolder _closeRequestHandlerHolder = new CloseRequestHandlerHolder();
    protected readonly Func<ISupportService> SupportServiceFactory;
    protected readonly IPasswordService PasswordService;
    protected readonly IToolbarContext ToolbarContext;
    protected readonly IProxySettingsService ProxySettingsService;
    protected readonly IAutomationCredentialsProvider AutomationCredentialsProvider;
    protected readonly IToolbarApplicationResourceFinder ResourceFinder;
    protected readonly IDefaultBrowserService DefaultBrowserService;
    protected AuthSettings AuthSettings;
    protected readonly IActionWithAnalyticFactory ActionWithAnalyticFactory;
    private bool _isAuthenticating;
    private INotificationViewModel _notificationViewModel;
    protected readonly LoginSettings LoginSettings;
    protected readonly IObserver<WorkflowAction> WorkflowActionsSubject;
    private bool _isChecked;

    private bool _isPopupOpen;
    protected const string FailedToOpenLinkError = "Failed to open link, please try again.";
    /// <summary>
    /// The doubled braces are the composite-format escape for a literal brace, and {0} takes the
    /// name of the command property to bind. Callers pass Handler for the notification's first
    /// command and Handler2 for its second.
    /// </summary>
    protected const string SupportLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">Support</Hyperlink>";
    protected const string MyDeviceLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">My Device Self-Service</Hyperlink>";
    protected const string DbUnityLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">dbUnity</Hyperlink>";
    protected const string WebssoSl1LinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">sso.support@mail.example</Hyperlink>";
    protected const string InstructionLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">the instruction</Hyperlink>";

    /// <summary>
    /// Derived classes can build these from the Create and Register helpers at the end of the
    /// class.
    /// </summary>
    public abstract ILoginViewButtonAction[] LoginActions { get; }

    /// <summary>
    /// Runs the same handler as ContactsCommand but is reported as a notification link, so a click
    /// inside an error message is counted apart from one on the form.
    /// </summary>
    protected IAsyncCommand NotificationContactsCommand { get; }

    protected IAsyncCommand NotificationMyDeviceCommand { get; }

    public ICommand LoginCommand { get; }

    public ICommand RegisterSecurityDeviceCommand { get; }

    public IAsyncCommand ContactsCommand { get; }

    public IAsyncCommand MyDeviceCommand { get; }

    public IAsyncCommand DbUnityWebSsoCommand { get; }

    public IAsyncCommand WebSsoSl1Command { get; }

    public IAsyncCommand InstructionCommand { get; }

    public IAsyncCommand SecurityAwarenessCommand { get; }
    public ICommand OpenSampleRequestCommand { get; }

    public ICommand CloseSampleRequestCommand { get; }

    public ICredentialControlViewModel CredentialViewModel { get; }

    public LoginMode LoginMode => LoginSettings.LoginMode;

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (_isChecked != value)
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }

    public bool IsPopupOpen
    {
        get => _isPopupOpen;
        set
        {
            if (_isPopupOpen != value)
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(IsPopupOpen));
            }
        }
    }

    /// <summary>
    /// Only one notification is held at a time. Setting a new one replaces the old, and setting
    /// null removes it from both this view model and the credential control.
    /// </summary>
    public INotificationViewModel Notification
    {
        get => _notificationViewModel;
        private set
        {
            if (_notificationViewModel == value)
            {
                return;
            }
            _notificationViewModel = value;
            // The handler is detached while the credential control is updated, so any
            // PropertyChanged it raises does not run CredentialChanged in the middle of this
            // update. It is reattached before the change is announced.
            CredentialViewModel.PropertyChanged -= CredentialChanged;
            if (value == null)
            {
                CredentialViewModel.Notification = null;
            }
            else if (value.NotificationCause == NotificationCause.UserName || value.NotificationCause == NotificationCause.Password)
            {
                CredentialViewModel.Notification = _notificationViewModel;
            }
            else
            {
                CredentialViewModel.Notification = null;
            }
            CredentialViewModel.PropertyChanged += CredentialChanged;
            OnPropertyChanged(nameof(Notification));
        }
    }

    public bool IsAuthenticating
    {
        get => _isAuthenticating;
        set
        {
            if (_isAuthenticating != value)
            {
                _isAuthenticating = value;
                // Enabled receives the inverse of IsAuthenticating, so the control's Enabled is
                // false while a login is in progress.
                CredentialViewModel.Enabled = !value;
                // CanLogin reads IsAuthenticating, so the login command must requery its enabled
                // state each time this flag changes.
                RevalidateLoginCommand();
                OnPropertyChanged(nameof(IsAuthenticating));
            }
        }
    }

    public bool IsInternal => ToolbarContext.Location.IsInternal;

    protected bool IsProduction => ToolbarContext.Location.IsProductionLike;

    protected LoginFormViewModelBase(Func<ISupportService> supportServiceFactory, IPasswordService passwordService, IToolbarContext toolbarContext, IProxySettingsService proxySettingsService, IAutomationCredentialsProvider automationCredentialsProvider, IToolbarApplicationResourceFinder resourceFinder, IDefaultBrowserService defaultBrowserService, IActionWithAnalyticFactory actionWithAnalyticFactory, AuthSettings authSettings, LoginSettings loginSettings, IObserver<WorkflowAction> workflowActionsSubject)
    {
        SupportServiceFactory = supportServiceFactory;
        PasswordService = passwordService;
        ToolbarContext = toolbarContext;
        ProxySettingsService = proxySettingsService;
        AutomationCredentialsProvider = automationCredentialsProvider;
        ResourceFinder = resourceFinder;
        DefaultBrowserService = defaultBrowserService;
        AuthSettings = authSettings;
        LoginSettings = loginSettings;
        WorkflowActionsSubject = workflowActionsSubject;
        ActionWithAnalyticFactory = actionWithAnalyticFactory;
        // CanLogin is requeried only through RevalidateLoginCommand, which runs after credential
        // edits and IsAuthenticating changes.
        LoginCommand = new ActionCommand(OnLogin, CanLogin);
        // Each link command wraps its handler with the analytics factory. The event is passed as a
        // delegate built from category, action, label and the wire form of the login type.
        RegisterSecurityDeviceCommand = new ActionCommand(ActionWithAnalyticFactory.WrapActionWithAnalyticReport(OnRegisterSecurityDevice, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Register Security Device", LoginSettings.LoginType.ToWireFormat())));
        ContactsCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnContactsCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Open Contacts", LoginSettings.LoginType.ToWireFormat())));
        NotificationContactsCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnContactsCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Notification Link", "Open Contacts", LoginSettings.LoginType.ToWireFormat())));
        SecurityAwarenessCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnSecurityAwareness, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Security Awareness", LoginSettings.LoginType.ToWireFormat())));
        MyDeviceCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnMyDeviceCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "My Device", LoginSettings.LoginType.ToWireFormat())));
        NotificationMyDeviceCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnMyDeviceCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Notification Link", "My Device", LoginSettings.LoginType.ToWireFormat())));
        // The DbUnity and WebSSO email links go through OnSupportServiceCommand, so a failure
        // becomes an error notification instead of an exception escaping the command.
        DbUnityWebSsoCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(() => OnSupportServiceCommand(() => SupportServiceFactory().OpenDbUnityWebSsoAsync(), "Open Db Unity Websso ticket"), () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "DbUnity", LoginSettings.LoginType.ToWireFormat())));
        WebSsoSl1Command = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(() => OnSupportServiceCommand(() => SupportServiceFactory().OpenWebSsoSl1EmailAsync(), "Send websso.sl1 email"), () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Websso Sl1 email", LoginSettings.LoginType.ToWireFormat())));
        InstructionCommand = new AwaitableActionCommand(ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnInstructionsClicked, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Expander", "Instructions for WebSSO ticket", LoginSettings.LoginType.ToWireFormat())));

        // GetPasswordLabel and GetPasswordWatermark are virtual calls made from the base
        // constructor. Overrides run before the derived constructor body, so they must not rely on
        // fields that constructor sets.
        CredentialViewModel = new CredentialControlViewModel(GetPasswordLabel(), GetPasswordWatermark(), "Username:", authSettings.KeepLastUser, loginSettings.InitialUserName);
        // This subscription lets edits clear stale notifications and re-enable or disable the
        // login command.
        CredentialViewModel.PropertyChanged += CredentialChanged;
        OpenSampleRequestCommand = new ActionCommand(OnOpenSampleRequest);
        CloseSampleRequestCommand = new ActionCommand(OnCloseSampleRequest);
    }

    private void OnCloseSampleRequest()
    {
        IsPopupOpen = false;
    }

    private void OnOpenSampleRequest()
    {
        IsPopupOpen = true;
    }

    /// <summary>
    /// Toggles the instructions expander. The toggle runs on a thread-pool thread, so the IsChecked
    /// change notification is raised from that thread.
    /// </summary>
    private async Task OnInstructionsClicked()
    {
        await Task.Run(delegate
        {
            IsChecked = !IsChecked;
        });
    }

    /// <summary>
    /// Must be called after each attempt. It re-enables input and replaces the completed source so
    /// the next OnLogin can complete it. The CredentialViewModel notification asks bindings to
    /// refresh the credential control.
    /// </summary>
    public void LoginAttemptHandled()
    {
        IsAuthenticating = false;
        _loginResultCompletionSource = new TaskCompletionSource<NetworkCredential>();
        OnPropertyChanged("CredentialViewModel");
    }

    public void ClearPassword()
    {
        CredentialViewModel.ClearPassword();
    }

    /// <summary>
    /// InvalidCredentials and PasswordExpired share one message. Any type not listed,
    /// including new ones, falls back to the technical error with a support link.
    /// </summary>
    public virtual void SetBusinessError(LoginErrorType errorType)
    {
        switch (errorType)
        {
        case LoginErrorType.InvalidCredentials:
        case LoginErrorType.PasswordExpired:
            SetInvalidCredentialsError();
            break;
        case LoginErrorType.IntegratedWindowsAuthenticationError:
            SetTransparentAuthenticationError();
            break;
        case LoginErrorType.AccountLocked:
            SetAccountLockedError();
            break;
        case LoginErrorType.MasAuthenticationRequired:
            SetMasAuthenticationRequired();
            break;
        case LoginErrorType.IncorrectAuthenticationType:
            SetIncorrectAuthenticationTypeError();
            break;
        default:
            SetTechnicalError();
            break;
        }
    }

    public void SetMessage(string message)
    {
        Notification = new NotificationViewModel(message, NotificationType.Message, NotificationCause.Global, null);
    }

    /// <summary>
    /// WhenAny finishes with whichever task completes first, and Unwrap passes on that task's
    /// credential or its fault. If the automation provider wins, the form's source stays pending.
    /// Each call asks the provider again.
    /// </summary>
    public Task<NetworkCredential> GetLoginAttemptFromUser()
    {
        return Task.WhenAny(_loginResultCompletionSource.Task, AutomationCredentialsProvider.GetProvidedCredentials()).Unwrap();
    }

    public void SetTechnicalError()
    {
        // The contacts link in this message is bound to the notification variant of the contacts
        // command for analytics.
        SetError("An unexpected error occurred, if the problem persists contact " + SupportLinkFormat.FormatWithArguments("Handler"), NotificationCause.Global, NotificationContactsCommand);
    }

    /// <summary>
    /// Raised as a warning with two links: Handler toggles the instructions expander through
    /// InstructionCommand, and Handler2 opens the WebSSO email through WebSsoSl1Command.
    /// </summary>
    public void SetMissingIwaMappingAuthenticationError(Func<Task> showErrorDetails)
    {
        string message = "WebSSO UAT Account issue\n";
        string supplementaryMessage = "Your account is not synchronized with the WebSSO UAT environment. Please follow " + InstructionLinkFormat.FormatWithArguments("Handler") + " and raise WebSSO ticket or contact: " + WebssoSl1LinkFormat.FormatWithArguments("Handler2");
        IAsyncCommand webSsoSl1Command = WebSsoSl1Command;
        SetWarning(message, InstructionCommand, webSsoSl1Command, supplementaryMessage);
    }

    public void SetCloseRequestHandler(Action close)
    {
        _closeRequestHandlerHolder.Close = close;
    }

    protected ICloseRequestHandlerHolder CloseRequestHandler => _closeRequestHandlerHolder;

    /// <summary>
    /// The cast holds because the constructor always creates LoginCommand as an ActionCommand.
    /// </summary>
    private void RevalidateLoginCommand()
    {
        ((ActionCommand)LoginCommand).RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Warnings always carry the Global cause, so editing either the username or the password
    /// clears them.
    /// </summary>
    protected void SetWarning(string message, IAsyncCommand? handler = null, IAsyncCommand? handler2 = null, string supplementaryMessage = null)
    {
        Notification = new NotificationViewModel(message, NotificationType.Warning, NotificationCause.Global, handler, handler2, supplementaryMessage);
    }

    protected void SetError(string message, NotificationCause cause = NotificationCause.Global, IAsyncCommand? handler = null, IAsyncCommand? handler2 = null)
    {
        Notification = new NotificationViewModel(message, NotificationType.Error, cause, handler, handler2);
    }

    /// <summary>
    /// Global notifications clear on any username or password edit, and field notifications clear
    /// only when their own field changes. For example, after an invalid-credentials error, which
    /// carries the Password cause, editing the username keeps the message and editing the password
    /// removes it.
    /// </summary>
    private void CredentialChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (Notification != null && (e.PropertyName == "UserName" || e.PropertyName == "Password"))
        {
            if (Notification.NotificationCause == NotificationCause.Global)
            {
                Notification = null;
            }
            else if (Notification.NotificationCause == NotificationCause.UserName && e.PropertyName == "UserName")
            {
                Notification = null;
            }
            else if (Notification.NotificationCause == NotificationCause.Password && e.PropertyName == "Password")
            {
                Notification = null;
            }
        }
        // Runs for every property change of the credential control, not only the two fields, since
        // CreditsFilled may change with them.
        RevalidateLoginCommand();
    }

    private void OnShowProxySettings()
    {
        // The dialog's task is not awaited, so the button action returns at once while the dialog
        // is still open.
        TaskHelper.IgnoreAwait(ProxySettingsService.ShowProxySettingsDialog(restartRequired: false));
    }

    private void OnRegisterSecurityDevice()
    {
        WorkflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.RegisterSecurityDevice));
    }

    private async Task OnSecurityAwareness()
    {
        // A false result from the password service is shown as a Global error, which the next
        // username or password edit clears.
        if (!await PasswordService.TryOpenSecurityAwarenessLinkInDefaultBrowser())
        {
            SetError("Failed to open link, please try again.");
        }
    }

    private bool CanLogin()
    {
        return !IsAuthenticating && CredentialViewModel.CreditsFilled();
    }

    /// <summary>
    /// Runs the support call on the thread pool. Any exception is logged and shown as an error,
    /// with commandName used in both places; for example, "Contact details" gives "Failed to open
    /// support Contact details.".
    /// </summary>
    protected async Task OnSupportServiceCommand(Func<Task> supportServiceCommandFunc, string commandName)
    {
        try
        {
            await TaskHelper.RunOnThreadPool(supportServiceCommandFunc, default(CancellationToken));
        }
        catch (Exception ex)
        {
            Log.Error("An error occurred while opening " + commandName, ex);
            SetError("Failed to open support " + commandName + ".");
        }
    }

    protected async Task OnContactsCommand()
    {
        await OnSupportServiceCommand(() => SupportServiceFactory().OpenContactDetailsAsync(), "Contact details");
    }

    private async Task OnMyDeviceCommand()
    {
        await OnSupportServiceCommand(() => SupportServiceFactory().OpenMyDeviceSelfServiceAsync(), "My Devices Self Service");
    }

    /// <summary>
    /// State is set before SetResult because continuations of the awaiting caller may run inside
    /// that call. Input is disabled and the old notification removed before the caller starts
    /// authenticating.
    /// </summary>
    private void OnLogin()
    {
        IsAuthenticating = true;
        Notification = null;
        _loginResultCompletionSource.SetResult(CredentialViewModel.GetCredential());
    }

    /// <summary>
    /// The password is cleared before the error is set, so any change notification from clearing
    /// fires while the old notification is still in place and cannot remove the new one. The
    /// Password cause places the message at the password field.
    /// </summary>
    private void SetInvalidCredentialsError()
    {
        ClearPassword();
        SetError("Incorrect username or passcode", NotificationCause.Password);
    }

    private void SetIncorrectAuthenticationTypeError()
    {
        SetError("Please log in using an appropriate authentication type");
    }

    private void SetMasAuthenticationRequired()
    {
        SetError("Please log in using two-factor authentication");
    }

    /// <summary>
    /// Protected so derived forms can reuse the same locked-account message and its contacts link.
    /// </summary>
    protected void SetAccountLockedError()
    {
        SetError("Your account is locked, please contact " + SupportLinkFormat.FormatWithArguments("Handler"), NotificationCause.Global, NotificationContactsCommand);
    }

    private void SetTransparentAuthenticationError()
    {
        SetError("An error occurred while authenticating transparently, if the problem persists contact " + SupportLinkFormat.FormatWithArguments("Handler"), NotificationCause.Global, NotificationContactsCommand);
    }

    /// <summary>
    /// Each helper pairs an image resource key, a label and a third identifier string with an
    /// analytics-wrapped handler. Info &amp; Support reuses OnContactsCommand under its own
    /// analytics label.
    /// </summary>
    protected LoginViewButtonAction CreateInfoAndSupportAction() => new LoginViewButtonAction(ResourceFinder.FindImageResource("InfoIcon"), "Info & Support", "InfoAndSupportButton", ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnContactsCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Info & Support", LoginSettings.LoginType.ToWireFormat())));
    protected LoginViewButtonAction RegisterSecurityDeviceAction() => new LoginViewButtonAction(ResourceFinder.FindImageResource("RegisterSecurityDeviceIcon"), "Register Security Device", "RegisterSecurityDeviceButton", ActionWithAnalyticFactory.WrapActionWithAnalyticReport(OnRegisterSecurityDevice, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Register Security Device", LoginSettings.LoginType.ToWireFormat())));
    protected LoginViewButtonAction CreateProxySettingAction() => new LoginViewButtonAction(ResourceFinder.FindImageResource("CogOutlineRegularIcon"), "Connectivity Settings", "ProxySettingsButton", ActionWithAnalyticFactory.WrapActionWithAnalyticReport(OnShowProxySettings, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Connectivity Settings", LoginSettings.LoginType.ToWireFormat())));
    protected LoginViewButtonAction CreateSecurityAwarenessAction() => new LoginViewButtonAction(ResourceFinder.FindImageResource("ShieldIcon"), "Security Awareness", "SecurityAwarenessButton", ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnSecurityAwareness, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Security Awareness", LoginSettings.LoginType.ToWireFormat())));
    /// <summary>
    /// Called from the base constructor to build the credential control, before any derived
    /// constructor body runs.
    /// </summary>
    protected abstract string GetPasswordLabel();

    protected abstract string GetPasswordWatermark();
}
