/*
 * Exposes a WCF contract for driving the workspace UI from outside: reading and acting on the
 * active flyout, opening the ribbon, dropping tabs, running layout menu commands and renaming
 * windows and tabs. Most operations use the Begin/End asynchronous pattern. Each Begin method
 * carries OperationContract(AsyncPattern = true) and its End partner carries none, so the pair
 * forms one operation whose wire name drops the Begin prefix. The caller passes the IAsyncResult
 * returned by Begin to the matching End to get the result or the fault. The flyout operations take
 * and return the same types as the methods of IFlyoutAutomationAdapter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Point = System.Drawing.Point;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    /// <summary>
    /// Defines a WCF service contract for automation.
    /// </summary>
    [ServiceContract]
    public interface IWorkspaceAutomationService
    {
        #region Flyout

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetActiveFlyoutAsync(AsyncCallback callback, object asyncState);

        FlyoutAutomationDescriptorDto EndGetActiveFlyoutAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteFlyoutActionAsync(Guid actionId, AsyncCallback callback, object asyncState);

        void EndExecuteFlyoutActionAsync(IAsyncResult completedTask);

        #endregion

        #region Ribbon

        /// <summary>
        /// One-way: the call returns as soon as the message is sent, and nothing done on the far
        /// side, including a failure, reaches the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OpenRibbon(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void OpenRibbonFromTabStrip(UiKey tabStripId);

        #endregion

        #region Drag-n-Drop

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDropAsync(DropRequestDto request, AsyncCallback callback, object asyncState);

        void EndDropAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDropOutAsync(UiKey tabId, AsyncCallback callback, object asyncState);

        void EndDropOutAsync(IAsyncResult completedTask);

        #endregion

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteLayoutMenuItemAsync(UiKey windowId, UiKey commandId, AsyncCallback callback, object asyncState);
        bool EndExecuteLayoutMenuItemAsync(IAsyncResult completedTask);

        /// <summary>
        /// Plain request-reply, unlike the Begin/End operations around it: the caller blocks until
        /// the tab array comes back.
        /// </summary>
        [OperationContract]
        WindowTabDto[] GetWindowTabs(UiKey windowId);

        [OperationContract(IsOneWay = true)]
        void OpenWhatsNewWindow(UiKey windowId);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetLayoutMenuItemsAsync(UiKey windowId, AsyncCallback callback, object asyncState);

        LayoutMenuItems EndGetLayoutMenuItemsAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateWindowTitleAsync(UiKey windowId, string newTitle, AsyncCallback callback, object asyncState);

        void EndUpdateWindowTitleAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateWindowTabTitleAsync(UiKey windowId, UiKey tabId, string title, AsyncCallback callback, object asyncState);

        void EndUpdateWindowTabTitleAsync(IAsyncResult completedTask);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteFlyoutInternalCommandAsync(Guid commandId, AsyncCallback callback, object asyncState);

        void EndExecuteFlyoutInternalCommandAsync(IAsyncResult completedTask);

        /// <summary>
        /// Dictionary values travel as object, so each value's runtime type must be one the
        /// serializer knows; the flyout adapter receives the same data as an IDictionary.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginSetFlyoutStateAsync(Dictionary<string, object> state, AsyncCallback callback, object asyncState);

        void EndSetFlyoutStateAsync(IAsyncResult completedTask);
    }
}
