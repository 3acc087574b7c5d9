/*
 * Declares a WCF contract of calls about windows, tabs, layouts, sharing, pinning and What's New
 * content. Most operations are one-way notifications: they return once the message is sent and
 * never report a failure back. WindowsReady and NewTabPrepared are request-reply and block until
 * the other side has handled them. Operations that need an answer use the Begin/End pattern: Begin
 * returns an IAsyncResult, and passing that same object to the matching End yields the result or
 * rethrows the fault. The aliases tie Size and WindowState to the WPF types, because
 * System.Drawing, imported for Rectangle, has its own Size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Size = System.Windows.Size;
using WindowState = System.Windows.WindowState;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface IWorkspaceClientService
    {
        [OperationContract]
        void WindowsReady(WindowReadyDto[] windowReadyDtos);

        [OperationContract]
        void NewTabPrepared(OpenNewAreaResponse newTabAreaId);

        /// <summary>
        /// Both rectangles are System.Drawing values with integer coordinates, one for the window
        /// and one for the button.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ShowRibbonWindow(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition);

        /// <summary>
        /// Same as ShowRibbonWindow, plus the key of the active tab.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ShowRibbonWindowForTab(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition,
            UiKey activeTabId);

        [OperationContract(IsOneWay = true)]
        void OpenSavedDesktopLayout();

        [OperationContract(IsOneWay = true)]
        void RequestShutdown();

        /// <summary>
        /// OperationId is the type that IWorkspaceService returns from RequestExitWorkspace,
        /// RequestCloseWorkspace and RequestSaveWorkspace.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OperationFinished(OperationId operationId);

        /// <summary>
        /// Carries a native window handle as a pointer-sized integer, which has meaning only on the
        /// machine where that window exists.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RequestSetForeground(IntPtr hwnd);

        [OperationContract(IsOneWay = true)]
        void WindowSaved(WindowLayoutData windowLayout);

        [OperationContract(IsOneWay = true)]
        void WindowDiscarded(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void WindowClosedAndSaved(WindowLayoutData windowLayout);

        /// <summary>
        /// The wire name is ShareLayoutAsync; EndShareLayoutAsync must receive the IAsyncResult
        /// that this method returns.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginShareLayoutAsync(WindowLayoutData[] windows, AsyncCallback callback, object asyncState);

        ShareLayoutResponse EndShareLayoutAsync(IAsyncResult result);

        /// <summary>
        /// Same shape as ShareLayout, with the key of the saved layout added.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginShareSavedLayoutAsync(WindowLayoutData[] windows, UiKey layoutId, AsyncCallback callback, object asyncState);

        ShareLayoutResponse EndShareSavedLayoutAsync(IAsyncResult result);

        [OperationContract(IsOneWay = true)]
        void WindowRemoved(UiKey windowId);

        /// <summary>
        /// WindowDroppedIn and WindowDroppedOut share one signature: a version number, the full
        /// array of running windows, the source and target window keys, and the ids of the moved
        /// tabs.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void WindowDroppedIn(
            long version,
            WindowDto[] allRunningWindows,
            UiKey sourceWindowKey,
            UiKey targetWindowKey,
            UiKey[] movedTabIds);

        [OperationContract(IsOneWay = true)]
        void WindowDroppedOut(
            long version,
            WindowDto[] allRunningWindows,
            UiKey sourceWindowKey,
            UiKey targetWindowKey,
            UiKey[] movedTabIds);

        [OperationContract(IsOneWay = true)]
        void TabClosed(UiKey windowId, UiKey tabId);

        /// <summary>
        /// EndGetWindowToRunAsync returns the WindowDto for the key passed here.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetWindowToRunAsync(UiKey windowId, AsyncCallback callback, object asyncState);

        WindowDto EndGetWindowToRunAsync(IAsyncResult result);

        /// <summary>
        /// Begin/End pair that returns one bool for the whole array of layouts;
        /// IsNeedToSaveRunningLayout below has the same shape.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCheckWindowsLayoutsIsChangedAsync(
            WindowLayoutData[] windowsToCheck,
            AsyncCallback callback,
            object asyncState);

        bool EndCheckWindowsLayoutsIsChangedAsync(IAsyncResult result);

        [OperationContract(IsOneWay = true)]
        void WindowTitleChanged(UiKey windowId, string newTitle);

        [OperationContract(IsOneWay = true)]
        void TabTitleChanged(UiKey windowId, UiKey tabId, string newTitle);

        [OperationContract(IsOneWay = true)]
        void WindowActivateChanged(UiKey windowId, bool isActive);

        [OperationContract(IsOneWay = true)]
        void TabActiveChanged(UiKey windowId, UiKey tabId, bool isActive);

        [OperationContract(IsOneWay = true)]
        void RunningLayoutChanged(WindowDto[] runningWindows);

        [OperationContract(IsOneWay = true)]
        void SetRememberedLayoutChoice(LayoutChoice layoutChoice);

        [OperationContract(IsOneWay = true)]
        void PinWindow(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void UnpinWindow(UiKey windowId);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginIsNeedToSaveRunningLayoutAsync(WindowLayoutData[] windowsToCheck, AsyncCallback callback, object asyncState);

        bool EndIsNeedToSaveRunningLayoutAsync(IAsyncResult result);

        /// <summary>
        /// Array form of WindowRemoved, so several windows can be reported in one message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void WindowsRemoved(UiKey[] windowIds);

        [OperationContract(IsOneWay = true)]
        void WindowStateChanged(UiKey windowId, WindowState windowState);

        /// <summary>
        /// The tab keys are serialized as a collection, so a lazy sequence is enumerated when the
        /// message is built.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetWhatsNewListAsync(IEnumerable<UiKey> tabs, AsyncCallback callback, object asyncState);

        IEnumerable<WhatsNewDto> EndGetWhatsNewListAsync(IAsyncResult result);

        /// <summary>
        /// EndLoadWhatsNewImageAsync returns the image for the id as a string.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginLoadWhatsNewImageAsync(Guid id, AsyncCallback callback, object asyncState);

        string EndLoadWhatsNewImageAsync(IAsyncResult completedTask);

        /// <summary>
        /// EndMarkAsReadAsync returns one bool for the whole batch of ids, not one bool per id.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMarkAsReadAsync(Guid[] whatsNewIds, AsyncCallback callback, object asyncState);

        bool EndMarkAsReadAsync(IAsyncResult result);

        [OperationContract(IsOneWay = true)]
        void OpenLearnMore(string articleKey);

        [OperationContract(IsOneWay = true)]
        void RaiseFeatureUsageEvents(FeatureUsageEventDto[] featureUsageEventDtos);

        [OperationContract(IsOneWay = true)]
        void LayoutSaved(SaveLayoutRequest saveLayoutRequest);

        /// <summary>
        /// One-way, like the layout notifications after it, so the sender gets no sign of how the
        /// call was handled.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetRememberedDontAskExitChoice(DontAskExitChoice dontAskChoice);
        [OperationContract(IsOneWay = true)]
        void RunningLayoutDiscarded();
        [OperationContract(IsOneWay = true)]
        void LoadLayoutRequested(UiKey id);
        [OperationContract(IsOneWay = true)]
        void LoadNewLayoutRequested(string name);
        [OperationContract(IsOneWay = true)]
        void LayoutNameUpdated(UiKey id, string name);

        [OperationContract(IsOneWay = true)]
        void OpenLayoutHistory(UiKey layoutId);

        [OperationContract(IsOneWay = true)]
        void LayoutDeleted(UiKey id);

        /// <summary>
        /// EndLayoutSavedAsAsync returns a UiKey as the result of the save-as.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginLayoutSavedAsAsync(UiKey id, string saveAsName, AsyncCallback callback, object asyncState);

        UiKey EndLayoutSavedAsAsync(IAsyncResult result);
    }
}
