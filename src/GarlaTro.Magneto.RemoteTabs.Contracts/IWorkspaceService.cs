/*
 * Declares the WCF contract for commanding the workspace: opening tabs and areas, dumping window
 * layouts, exiting, closing and saving, and acting on windows, tabs, pins and layouts. Each
 * Request call for exit, close or save returns an OperationId that the caller keeps;
 * EndExitWorkspace and CancelOperation take that id back. One-way calls return once the message is
 * sent. Request-reply calls such as SaveWindow and OpenWindows block until the service answers.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    [ServiceKnownType(typeof(OperationId))]
    public interface IWorkspaceService
    {
        /// <summary>
        /// EndOpenNewTabAsync returns the same OpenNewAreaResponse type as OpenNewArea.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOpenNewTabAsync(TabDto tabDto, UiKey nextTo, AppInfo appInfo, AsyncCallback callback, object asyncState);

        OpenNewAreaResponse EndOpenNewTabAsync(IAsyncResult result);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginOpenNewAreaAsync(OpenNewAreaRequest request, AsyncCallback callback, object asyncState);

        OpenNewAreaResponse EndOpenNewAreaAsync(IAsyncResult result);

        [OperationContract(AsyncPattern=true)]
        IAsyncResult BeginDumpAsync(AsyncCallback callback, object asyncState);

        WindowLayoutData[] EndDumpAsync(IAsyncResult result);

        [OperationContract]
        OperationId RequestExitWorkspace(bool requestShutdown);

        /// <summary>
        /// Not an AsyncPattern End method but a separate request-reply operation. It takes the
        /// OperationId from RequestExitWorkspace and returns a bool.
        /// </summary>
        [OperationContract]
        bool EndExitWorkspace(OperationId operationId);

        [OperationContract]
        OperationId RequestCloseWorkspace();

        /// <summary>
        /// Stays under the wire name RequestSaveWorkspace, and each use from C# raises a compiler
        /// warning.
        /// </summary>
        [OperationContract]
        [Obsolete("WARNING: workspaceId is left only for compatibility reasons")]
        OperationId RequestSaveWorkspace(UiKey workspaceId);

        /// <summary>
        /// WCF needs a unique name for each operation in a contract, so this overload goes out as
        /// RequestSavePersonaWorkspace; without Name, the two overloads would clash.
        /// </summary>
        [OperationContract(Name = "RequestSavePersonaWorkspace")]
        OperationId RequestSaveWorkspace();

        [OperationContract]
        void CancelOperation(OperationId operationId);

        [OperationContract(IsOneWay = true)]
        void ActivateWindow(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void DeleteWindow(UiKey windowId);

        /// <summary>
        /// Array form of window deletion, sent one-way in a single message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ForceDeleteWindows(UiKey[] windowIds);

        /// <summary>
        /// CloseWindow, CloseTab and CloseOtherTabs each carry a force flag for the service to act
        /// on.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CloseWindow(UiKey windowId, bool force);
        
        [OperationContract(IsOneWay = true)]
        void CloseTab(UiKey areaId, bool force);

        [OperationContract(IsOneWay = true)]
        void CloseOtherTabs(UiKey areaId, bool force);

        [OperationContract(IsOneWay = true)]
        void UpdatePinnedState(IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates);

        [OperationContract(IsOneWay = true)]
        void SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus ribbonWindowAvailabilityStatus);
        
        [OperationContract(IsOneWay = true)]
        void SetSecondaryLoginStatus(SecondaryLoginStatusDto secondaryLoginStatusDto);

        [OperationContract]
        void SaveWindow(UiKey windowId);

        [OperationContract]
        void RegisterAreaAppType(UiKey areaId, AppInfo appInfo);

        [OperationContract(IsOneWay = true)]
        void SetRunningWindowsEnabledState(bool isEnabled);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRenameWindowAsync(UiKey windowId, bool renameSaved, AsyncCallback callback, object asyncState);

        string EndRenameWindowAsync(IAsyncResult result);

        [OperationContract]
        void ShareRunningWindow(UiKey windowId);

        [OperationContract]
        void ShareSavedWindow(UiKey windowId, WindowLayoutData savedWindowLayout);

        /// <summary>
        /// Request-reply call that returns WindowTitles keyed by UiKey.
        /// </summary>
        [OperationContract]
        IDictionary<UiKey, WindowTitles> OpenWindows(OpenWindowsRequest openWindowsRequest);

        [OperationContract]
        void UpdateLayouts(IDictionary<UiKey, string> layouts);

        [OperationContract]
        void SetCurrentLayout(UiKey id, string name);

        [OperationContract(IsOneWay = true)]
        void RequestLayoutRename(UiKey id);

        [OperationContract(IsOneWay = true)]
        void RequestLayoutSwitch(UiKey id);

        [OperationContract(IsOneWay = true)]
        void RequestLayoutDelete(UiKey id);

        [OperationContract(IsOneWay = true)]
        void RequestLayoutSaveAs(UiKey id);

        [OperationContract(IsOneWay = true)]
        void RequestSavedLayoutSharing(UiKey id, WindowLayoutData[] layoutWindows);

        [OperationContract(IsOneWay = true)]
        void RequestRunningLayoutSharing();

        [OperationContract(IsOneWay = true)]
        void RequestLayoutReload();
    }
}
