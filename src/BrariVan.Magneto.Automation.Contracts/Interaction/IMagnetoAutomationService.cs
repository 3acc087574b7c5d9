/*
 * Declares the WCF service contract through which an automation client reaches the application's
 * windows, popups, dialogs, login screens, downloads, proxy settings and message boxes, plus the
 * RelativeLaunchTarget enum. The operations use three calling styles that WCF allows in one
 * contract: Begin/End pairs marked AsyncPattern, Task-returning methods, and plain synchronous
 * methods. A few operations are one-way notifications. Typed failures are declared per operation
 * with FaultContract, so clients can catch them as FaultException of that type. The contract holds
 * no state of its own and enforces no order between calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Magneto.Automation.Contracts.Faults;
using BrariVan.Magneto.Automation.Contracts.Models;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
    /// <summary>
    /// Method names set the wire contract. A Begin method marked AsyncPattern = true forms one
    /// operation with its End partner, named by dropping the Begin prefix, so BeginDumpAsync
    /// becomes DumpAsync. End methods carry no attribute but must keep that exact name and take an
    /// IAsyncResult, or WCF rejects the contract when the service or proxy is built. Renaming any
    /// method changes what clients must call.
    /// </summary>
    [ServiceContract]
    public interface IMagnetoAutomationService
    {
        /// <summary>
        /// Of the four open-application operations, only this one declares
        /// TermsAndConditionsAcceptanceRequiredError, so only here can a client catch it as a typed
        /// FaultException. The fault surfaces when the client calls EndOpenApplicationAsync.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(TermsAndConditionsAcceptanceRequiredError))]
        IAsyncResult BeginOpenApplicationAsync(string appKey, AsyncCallback callback, object state);

        /// <summary>
        /// Takes the IAsyncResult returned by the matching Begin call, finishes the operation and
        /// rethrows any fault it produced.
        /// </summary>
        void EndOpenApplicationAsync(IAsyncResult result);

        /// <summary>
        /// Same shape as opening by key alone, with the target location passed by name; no typed
        /// fault is declared for it.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOpenApplicationWithLocationAsync(string appKey, string locationName, AsyncCallback callback, object state);

        void EndOpenApplicationWithLocationAsync(IAsyncResult result);

        /// <summary>
        /// The whole input travels as one request object, so the DTO type must be serializable by
        /// the data contract serializer.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOpenApplicationAsSiblingAsync(LaunchAppAsSiblingRequest request, AsyncCallback callback, object state);

        void EndOpenApplicationAsSiblingAsync(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRelativeOpenApplicationAsync(RelativeLaunchAppRequest request, AsyncCallback callback, object state);

        void EndRelativeOpenApplicationAsync(IAsyncResult result);

        // Flyout automation methods
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetActiveFlyoutAsync(AsyncCallback callback, object asyncState);
        FlyoutAutomationDescriptorDto EndGetActiveFlyoutAsync(IAsyncResult completedTask);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteFlyoutActionAsync(Guid actionId, AsyncCallback callback, object asyncState);
        void EndExecuteFlyoutActionAsync(IAsyncResult completedTask);
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteFlyoutInternalCommandAsync(Guid commandId, AsyncCallback callback, object asyncState);
        void EndExecuteFlyoutInternalCommandAsync(IAsyncResult completedTask);
        /// <summary>
        /// Values typed as object are serialized with their runtime types. Anything beyond the
        /// primitive types the serializer already knows must be registered as a known type, or the
        /// message fails to serialize.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetFlyoutStateAsync(Dictionary<string, object> state, AsyncCallback callback, object asyncState);
        void EndSetFlyoutStateAsync(IAsyncResult completedTask);
        // Flyout end automation methods

        [OperationContract(IsOneWay = true)]
        void OpenRibbon(UiKey windowId);

        /// <summary>
        /// This and OpenRibbon are one-way: the call returns once the message is sent and no reply
        /// or fault comes back. One-way operations must return void, so a caller cannot learn from
        /// the call whether it succeeded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OpenRibbonFromTabStrip(UiKey tabStripId);

        /// <summary>
        /// The result comes back as a single string through EndDumpAsync; the Async suffix stays
        /// part of the operation name.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDumpAsync(AsyncCallback callback, object state);
        string EndDumpAsync(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExitWorkspaceAsync(bool requestShutdown, AsyncCallback callback, object asyncState);
        bool EndExitWorkspaceAsync(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDropAsync(DropRequestDto request, AsyncCallback callback, object asyncState);
        void EndDropAsync(IAsyncResult completedTask);

        /// <summary>
        /// Drop takes a whole request DTO, while DropOut takes only the tab's UiKey.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDropOutAsync(UiKey tabId, AsyncCallback callback, object asyncState);
        void EndDropOutAsync(IAsyncResult completedTask);

        // App instance bring-to-front
        [OperationContract]
        bool TryBringToFrontAppInstance(string areaId);

        // App instance close
        [OperationContract]
        bool RequestTabClosing(string areaId, bool force);

        // App instance close
        [OperationContract]
        bool RequestCloseOtherTabs(string areaId, bool force);

        // Restore Layout Dialog methods
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetActiveRestoreLayoutDialogAsync(AsyncCallback callback, object asyncState);
        LayoutSelectionDialogAutomationDto EndGetActiveRestoreLayoutDialogAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSelectRunningLayoutAsync(AsyncCallback callback, object asyncState);
        void EndSelectRunningLayoutAsync(IAsyncResult completedTask);

        /// <summary>
        /// layoutIndex is a plain int, and the contract declares no fault for an index that matches
        /// no saved layout.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSelectSavedLayoutAsync(int layoutIndex, AsyncCallback callback, object asyncState);
        void EndSelectSavedLayoutAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRememberMyChoiceAsync(AsyncCallback callback, object asyncState);
        void EndRememberMyChoiceAsync(IAsyncResult completedTask);

        /// <summary>
        /// Forms the operation ExitToolbarAsync, distinct from the ExitToolbar operation formed by
        /// BeginExitToolbar further down. The two coexist only because their names still differ
        /// once Begin is removed.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExitToolbarAsync(AsyncCallback callback, object asyncState);
        void EndExitToolbarAsync(IAsyncResult completedTask);

        // Layout History Dialog methods
        [OperationContract]
        Task<bool> IsLayoutHistoryDialogOpenAsync();
        /// <summary>
        /// From here the layout history operations return Task or Task&lt;T&gt;, which WCF treats
        /// as asynchronous operations without Begin/End pairs; the awaited value is the reply.
        /// </summary>
        [OperationContract]
        Task<LayoutHistoryVersionDto[]> GetLayoutHistoryVersionsAsync();
        [OperationContract]
        Task<bool> GetLayoutHistoryHideBrokenVersionsAsync();
        [OperationContract]
        Task SetLayoutHistoryHideBrokenVersionsAsync(bool value);
        [OperationContract]
        Task SelectLayoutHistoryVersionAsync(int index);
        [OperationContract]
        Task ExpandLayoutHistoryVersionAsync(int index);
        [OperationContract]
        Task RestoreLayoutHistorySelectionAsync();
        [OperationContract]
        Task CloseLayoutHistoryDialogAsync();

        // Accept Shared Layout Dialog methods
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteAcceptSharedLayoutDialogActionAsync(AcceptSharedLayoutDialogActionAutomationDto actionAutomationDto, 
            AsyncCallback callback, object asyncState);
        void EndExecuteAcceptSharedLayoutDialogActionAsync(IAsyncResult completedTask);


        /// <summary>
        /// Unlike most Begin methods here, this name has no Async suffix, so the operation is
        /// called ExecuteLayoutMenuItem. The menu item is chosen by a window key and a command key,
        /// and the bool comes back from EndExecuteLayoutMenuItem.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteLayoutMenuItem(UiKey windowId, UiKey commandKey, AsyncCallback callback, object asyncState);
        bool EndExecuteLayoutMenuItem(IAsyncResult completedTask);

        /// <summary>
        /// Synchronous: the caller blocks until the array of tab DTOs for the given window arrives.
        /// </summary>
        [OperationContract]
        WindowTabDto[] GetWindowTabs(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void OpenWhatsNewWindow(UiKey windowId);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetLayoutMenuAsync(UiKey windowId, AsyncCallback callback, object asyncState);
        LayoutMenuItems EndGetLayoutMenuAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateWindowTitleAsync(UiKey windowId, string title, AsyncCallback callback, object asyncState);
        void EndUpdateWindowTitleAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateWindowTabTitleAsync(UiKey windowId, UiKey tabId, string title, AsyncCallback callback, object asyncState);
        void EndUpdateWindowTabTitleAsync(IAsyncResult completedTask);

        /// <summary>
        /// Takes the window id as a string, whereas the other window operations in this contract
        /// take a UiKey.
        /// </summary>
        [OperationContract]
        void ActivateWindow(string windowId);

        [OperationContract]
        CogMenuItemDto[] GetCogMenuItems();

        /// <summary>
        /// ModifierKeys is the WPF flags enum, so a combination such as Control | Shift can be sent
        /// together with the menu item's text in one call. The item is chosen by its text, not by
        /// an id.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteCogMenuAction(string menuItemText, ModifierKeys keys, AsyncCallback callback, object asyncState);
        void EndExecuteCogMenuAction(IAsyncResult completedTask);

        // My windows popup
        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        MainWindowPopupState GetMyWindowsPopupState();

        /// <summary>
        /// Every My Windows operation declares MyWindowsDisabledError, so each can fail with that
        /// typed fault. The My Apps operations below declare no such fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        void OpenMyWindows();

        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        void CloseMyWindows();

        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        MyWindowsDto GetMyWindows();

        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        void SetWindowSearchTerm(string searchTerm);

        /// <summary>
        /// Windows here are addressed by Guid rather than UiKey. An id that matches nothing is
        /// declared as ItemNotFoundError, alongside MyWindowsDisabledError.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        [FaultContract(typeof(ItemNotFoundError))]
        void ExecuteWindowCommand(Guid windowId, string commandId);

        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        [FaultContract(typeof(ItemNotFoundError))]
        void PinWindowCommand(Guid windowId);

        [OperationContract]
        [FaultContract(typeof(MyWindowsDisabledError))]
        [FaultContract(typeof(ItemNotFoundError))]
        void UnpinWindowCommand(Guid windowId);

        // My apps popup
        [OperationContract]
        MainWindowPopupState GetMyAppsPopupState();

        [OperationContract]
        void OpenMyApps();

        [OperationContract]
        void CloseMyApps();

        [OperationContract]
        MyAppsDto GetMyApps();

        [OperationContract]
        void SetAppSearchTerm(string searchTerm);

        [OperationContract]
        IEnumerable<ContextMenuCommandDto> GetAppContextMenuCommands(string appKey);

        /// <summary>
        /// The null default for additionalAction only helps callers compiling against this
        /// interface. It is not part of the message description, so generated clients do not
        /// inherit it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void ExecuteAppContextMenuCommand(string appKey, string commandAutomationId, string additionalAction = null);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void AddFavorite(string appKey);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void RemoveFavorite(string appKey);

        /// <summary>
        /// Favorites are addressed by int position, and a position with no favorite is declared as
        /// ItemNotFoundError.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void OpenFavoriteApp(int position);

        [OperationContract]
        MyAppsAppDto[] GetFavoriteApps();

        /// <summary>
        /// Takes source and target positions as ints, with ItemNotFoundError as its only declared
        /// fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void ChangeFavoriteAppPosition(int from, int to);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        IEnumerable<ContextMenuCommandDto> GetFavoriteAppContextMenuCommands(int position);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void ExecuteFavoriteAppContextMenuCommand(int position, string commandAutomationId, string additionalAction = null);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        AppLocationDto[] GetAppLocations(string appKey);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        string GetDefaultLocation(string appKey);

        /// <summary>
        /// Adds NonMulticonfigAppError to the not-found fault; it is the only operation here to
        /// declare it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        [FaultContract(typeof(NonMulticonfigAppError))]
        void SetDefaultLocation(string appKey, string newDefaultLocationName);

        /// <summary>
        /// Create, update and delete of custom locations declare different fault sets. Create can
        /// report CustomLocationIsNotSupportedError, while update and delete report
        /// ReadOnlyUpdateError. Create and update also declare DuplicateItemError and
        /// InvalidValueError.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        [FaultContract(typeof(CustomLocationIsNotSupportedError))]
        [FaultContract(typeof(DuplicateItemError))]
        [FaultContract(typeof(InvalidValueError))]
        void CreateCustomLocation(string appKey, BaseAppLocationDto newLocation);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        [FaultContract(typeof(ReadOnlyUpdateError))]
        [FaultContract(typeof(DuplicateItemError))]
        [FaultContract(typeof(InvalidValueError))]
        void UpdateCustomLocation(string appKey, string oldLocationName, BaseAppLocationDto newLocation);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        [FaultContract(typeof(ReadOnlyUpdateError))]
        void DeleteCustomLocation(string appKey, string locationName);

        // Plexus broker
        [OperationContract]
        string GetPlexusBrokerMetadataDirectory();
        [OperationContract]
        string GetPlexusBrokerWorkingDirectory();
        /// <summary>
        /// The only Plexus operation returning a Task; its two siblings are synchronous.
        /// </summary>
        [OperationContract]
        Task<String> GetPlexusAppInstanceId();

        // Login
        [OperationContract]
        void Login(string username, string passwordBase64);

        // Tray GetLinksActions
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginClickTrayLinksAsync(ClickAction action, AsyncCallback callback, object asyncState);
        void EndClickTrayLinksAsync(IAsyncResult completedTask);
        [OperationContract]
        string GetUnauthorizedAccessWarningMessage();
        [OperationContract]
        bool IsLoginSelectionVisible();
        [OperationContract]
        bool IsLoginFormVisible();
        [OperationContract]
        LoginType[] GetAvailableLoginTypes();
        [OperationContract]
        void ChangeLoginType();
        [OperationContract]
        void SelectLoginType(ClickLoginTypeAction action);
        [OperationContract]
        string GetMessage();
        [OperationContract]
        bool GetLoginErrorIsOpen();
        [OperationContract]
        string GetLoginErrorTitle();
        [OperationContract]
        string GetLoginErrorMessage();
        [OperationContract]
        string GetLoginErrorDetailsForSupport();
        [OperationContract]
        void TryAgain();
        [OperationContract]
        void RunInLimitedMode();
        [OperationContract]
        void ExecuteLoginErrorContactsCommand();
        [OperationContract]
        void ExecuteLoginErrorOpenLogsCommand();
        [OperationContract]
        void ExecuteLoginErrorCopyInfoForSupportCommand();

        [OperationContract]
        int GetDebuggingPort(string alias);
        
        /// <summary>
        /// GetDebuggingPort above declares no fault, while this lookup by app key can fail with
        /// ItemNotFoundError.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        int GetAppDebuggingPort(string appKey);

        /// <summary>
        /// Takes a ShutdownMethod and returns a bool from EndExitToolbar, unlike the parameterless
        /// ExitToolbarAsync operation above.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExitToolbar(ShutdownMethod shutdownMethod, AsyncCallback callback, object state);
        bool EndExitToolbar(IAsyncResult result);

        [OperationContract]
        bool IsInLimitedMode();

        /// <summary>
        /// Returns a Task, while IsInLimitedMode just above is synchronous.
        /// </summary>
        [OperationContract]
        Task<IdentityProviderType> GetCurrentIdentityProvider();


        // T&C dialog
        [OperationContract]
        TermsAndConditionsDialogDto[] GetActiveTermsAndConditionsDialogs();

        /// <summary>
        /// The dialog is addressed by viewModelId, and an id that matches no dialog is declared as
        /// ItemNotFoundError. waitTillAppIsLaunched travels with it as a plain bool.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ItemNotFoundError))]
        IAsyncResult BeginAcceptTerms(string viewModelId, bool waitTillAppIsLaunched, AsyncCallback callback, object state);
        void EndAcceptTerms(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ItemNotFoundError))]
        IAsyncResult BeginRejectTerms(string viewModelId, AsyncCallback callback, object state);
        void EndRejectTerms(IAsyncResult result);


        // Feedback dialog
        [OperationContract]
        FeedbackDialogDto[] GetActiveFeedbackDialogs();

        /// <summary>
        /// Looks up a feedback dialog by its message title and returns it as a single DTO.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetDialogWithAsync(string messageTitle, AsyncCallback callback, object state);
        FeedbackDialogDto EndGetDialogWithAsync(IAsyncResult result);

        /// <summary>
        /// The dialog is addressed by viewModelId and the action by its text; no fault is declared
        /// for either failing to match.
        /// </summary>
        [OperationContract]
        void ExecuteFeedbackDialogAction(string viewModelId, string actionText);


        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginShowAlertsNotifier(AsyncCallback callback, object asyncState);
        bool EndShowAlertsNotifier(IAsyncResult completedTask);
        
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginEmulateSessionExpiry(AsyncCallback callback, object asyncState);
        void EndEmulateSessionExpiry(IAsyncResult completedTask);
        
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginEmulateSaturdayCutoff(AsyncCallback callback, object asyncState);
        void EndEmulateSaturdayCutoff(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginShutdownToolbar(bool forced, AsyncCallback callback, object asyncState);
        void EndShutdownToolbar(IAsyncResult completedTask);

        /// <summary>
        /// MinimizeToolbar and RestoreToolbar are one-way, so the caller gets no confirmation, and
        /// a following read of UI state may run before the change is applied.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MinimizeToolbar();

        [OperationContract(IsOneWay = true)]
        void RestoreToolbar();

        /// <summary>
        /// The session-expiry operations are synchronous, take no dialog identifier and declare no
        /// fault.
        /// </summary>
        [OperationContract]
        bool SessionExpDialogIsOpen();

        [OperationContract]
        void SessionExpDialogExit();

        [OperationContract]
        void SessionExpDialogLogIn();

        // Downloads

        [OperationContract]
        IEnumerable<Toolbar.WebApps.Download.DownloadInfo> GetIncomingDownloads();

        /// <summary>
        /// Toolbar here is resolved through the enclosing namespaces. A Toolbar namespace or type
        /// added closer in, such as under BrariVan.Magneto, would change which DownloadInfo this
        /// names.
        /// </summary>
        [OperationContract]
        IEnumerable<Toolbar.WebApps.Download.DownloadInfo> GetConfirmedDownloads();

        [OperationContract]
        void SaveAllCommandIncomingDownloads(string path);

        [OperationContract]
        void CancelAllCommandIncomingDownloads();

        /// <summary>
        /// Downloads are addressed by unsigned 64-bit ids, and none of the download operations
        /// declares a fault.
        /// </summary>
        [OperationContract]
        void SaveIncomingDownload(UInt64 downloadId, string path);

        [OperationContract]
        void OpenIncomingDownload(UInt64 downloadId);

        [OperationContract]
        void CancelIncomingDownload(UInt64 downloadId);

        [OperationContract]
        void CancelInProgressDownload(UInt64 downloadId);

        [OperationContract]
        void OpenFile(UInt64 downloadId);

        [OperationContract]
        void ShowFile(UInt64 downloadId);

        [OperationContract]
        void DeleteFile(UInt64 downloadId);

        [OperationContract]
        void ClearDownloadHistory();

        // My Layouts popup

        [OperationContract]
        void OpenLayouts();

        [OperationContract]
        void CloseLayouts();

        [OperationContract]
        LayoutsDto GetLayouts();

        [OperationContract]
        void SetLayoutsSearchTerm(string searchTerm);

        /// <summary>
        /// Layouts are addressed by name, and a name with no layout is declared as
        /// ItemNotFoundError.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void SwitchLayout(string layoutName);

        [OperationContract]
        [FaultContract(typeof(ItemNotFoundError))]
        void ExecuteLayoutContextMenuCommand(string layoutName, string commandId);

        [OperationContract]
        void ClickNewLayout();

        // Proxy settings dialog

        [OperationContract]
        bool IsProxySettingsOpen();

        /// <summary>
        /// Proxy settings travel as strings in both directions, including the port and the
        /// use-credential flag. A port therefore goes over as text such as "8080" rather than as a
        /// number.
        /// </summary>
        [OperationContract]
        string GetProxySettingsStatus();

        [OperationContract]
        string GetProxySettingsType();

        [OperationContract]
        void SetProxySettingsType(string type);

        [OperationContract]
        string GetProxySettingsHost();

        [OperationContract]
        void SetProxySettingsHost(string host);

        [OperationContract]
        string GetProxySettingsPort();

        [OperationContract]
        void SetProxySettingsPort(string port);

        [OperationContract]
        string GetProxySettingsUseCredential();

        [OperationContract]
        void SetProxySettingsUseCredential(string useCredential);

        [OperationContract]
        string GetProxySettingsUserName();

        [OperationContract]
        void SetProxySettingsUserName(string userName);

        [OperationContract]
        string GetProxySettingsPassword();

        [OperationContract]
        void SetProxySettingsPassword(string password);

        [OperationContract]
        string GetProxySettingsDomain();

        [OperationContract]
        void SetProxySettingsDomain(string domain);

        [OperationContract]
        void ExecuteProxySettingsApplyCommand();

        [OperationContract]
        void ExecuteProxySettingsCancelCommand();

        [OperationContract]
        void ProxySettingsTestConnection();

        [OperationContract]
        void ProxySettingsShowReport();

        [OperationContract]
        void ProxySettingsCopyForEmail();

        [OperationContract]
        string GetProxySettingsDiagnosticItems();

        // Password expiring form

        [OperationContract]
        bool IsPasswordExpiringFormVisible();

        [OperationContract]
        void ClickUpdatePassword();

        [OperationContract]
        void ClickRemindMeLater();

        // Quick search

        [OperationContract]
        void SetQuickSearchTerm(string searchTerm);

        [OperationContract]
        IEnumerable<MyAppsAppDto> GetQuickSearchResult();

        /// <summary>
        /// Takes an int position and declares no fault for one outside the current quick search
        /// results.
        /// </summary>
        [OperationContract]
        void LaunchAppFromQuickSearch(int position);

        // Startup connection error

        [OperationContract]
        bool IsStartupConnectionErrorDialogVisible();

        [OperationContract]
        string GetCurrentMessageBoxTitle();

        /// <summary>
        /// The message box operations take no dialog identifier and declare no fault for the case
        /// where no message box is open.
        /// </summary>
        [OperationContract]
        bool IsMessageBoxOpen();

        [OperationContract]
        string GetCurrentMessageBoxMessage();

        [OperationContract]
        string GetCurrentMessageBoxPrimaryButtonText();

        [OperationContract]
        string GetCurrentMessageBoxSecondaryButtonText();

        [OperationContract]
        void CurrentMessageBoxClickPrimaryButton();

        [OperationContract]
        void CurrentMessageBoxClickSecondaryButton();
    }

    /// <summary>
    /// Newtonsoft writes these as member names such as "Left" rather than 0, so renaming a member
    /// changes the JSON. The type carries no DataContract attribute, unlike the enums in the Models
    /// namespace.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum RelativeLaunchTarget
    {
        /// <summary>
        /// Implicit values run 0 to 3 in declaration order, so reordering changes the numbers seen
        /// by any code that casts or stores them.
        /// </summary>
        Left,
        Top,
        Right,
        Bottom
    }
}
