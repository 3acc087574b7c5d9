/*
 * Host-side service contract for remote views, in which nearly every call is keyed by the view's
 * UiKey. Its request-reply operations cover registration, showing, sizing, activation, icons,
 * flashing and tab association, and several return a bool or a handle. The one-way operations near
 * the end cover closing, window and workspace actions, badges and status colors. Some members are
 * marked obsolete but remain operations on the contract.
 */
using System;
using System.ServiceModel;
using System.Windows;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Name sets the wire contract name to IRemoteTabsHostService, so both ends must agree on that
    /// name rather than on the interface name.
    /// </summary>
    [ServiceContract(Name = "IRemoteTabsHostService")]
    [ServiceKnownType(typeof(IconTabBadge))]
    [ServiceKnownType(typeof(CounterTabBadge))]
    public interface IRemoteViewsHostService
    {
        [OperationContract]
        void Register(RemoteViewRegistrationRequest request);

        [OperationContract]
        bool Hide(UiKey remoteViewId);

        [OperationContract]
        bool Show(UiKey remoteViewId, Rect windowRect);

        [OperationContract]
        void SetTitle(string title, UiKey remoteViewId);

        [OperationContract]
        void ChangeClientMenuVisibility(bool visible, UiKey remoteViewId);

        [OperationContract]
        void SetViewButtons(ViewButtons viewButtons, UiKey remoteViewId);

        [OperationContract]
        void SetCanBeClosed(bool canBeClosed, UiKey remoteViewId);

        [OperationContract]
        void Close(UiKey clientId);

        [OperationContract]
        void SetSizingMode(SizingMode sizingMode, UiKey remoteViewId);

        [OperationContract]
        void SetIsSizeControlled(bool isSizeControlled, UiKey remoteViewId);

        [OperationContract]
        void SetSizeToContent(SizeToContent sizeToContent, UiKey remoteViewId);

        [OperationContract]
        void SetMinSize(Size size, UiKey remoteViewId);

        [OperationContract]
        void SetMaxSize(Size size, UiKey remoteViewId);

        [OperationContract]
        void SetSize(Size size, UiKey remoteViewId);

        /// <summary>
        /// Activate, BringToFront and ShowInactive are request-reply operations, so the caller
        /// waits for the bool the host returns.
        /// </summary>
        [OperationContract]
        bool Activate(UiKey remoteViewId);

        [OperationContract]
        bool BringToFront(UiKey remoteViewId);

        [OperationContract]
        bool ShowInactive(UiKey remoteViewId);

        /// <summary>
        /// AssocatedWithTab2 adds a flag for whether content serialization is supported; both
        /// remain distinct operations under their own names.
        /// </summary>
        [OperationContract]
        void AssocatedWithTab(UiKey remoteViewId, UiKey remoteTabId, UiKey remoteContentFactoryKey, UiKey familyKey);

        [OperationContract]
        void AssocatedWithTab2(UiKey remoteViewId, UiKey remoteContentId, UiKey remoteContentFactoryKey, UiKey familyKey, bool isContentSerializationSupported);

        [OperationContract]
        void SetIcon(UiKey remoteViewId, byte[] iconBytes);

        [OperationContract]
        IntPtr GetHwnd(UiKey remoteViewId);

        [OperationContract]
        void SetLayoutSize(UiKey remoteViewId, Size size);

        [OperationContract]
        void StartAttractingAttention(UiKey remoteViewId);

        [OperationContract]
        void StopAttractingAttention(UiKey remoteViewId);

        [OperationContract]
        void SetContentSize(UiKey remoteViewId, Size desiredContentSize);

        [OperationContract]
        void SetFlashingOptions(UiKey remoteViewId, FlashingDescriptor flashingDescriptor);

        [OperationContract]
        void SetWindowState(UiKey remoteViewId, WindowState windowState);

        [OperationContract]
        void OnClicked(UiKey remoteViewId);

        /// <summary>
        /// One-way: the caller gets no reply and no fault back, so failures inside the host are not
        /// seen by the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CloseArea(UiKey remoteViewId);

        [OperationContract(IsOneWay = true)]
        void ActivateWindow(UiKey windowId);

        /// <summary>
        /// Obsolete only produces a compiler warning for callers; the operation itself stays on the
        /// contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [Obsolete("WARNING is left only for compatibility reasons")]
        void SaveAndCloseWindow(UiKey setId);

        [OperationContract(IsOneWay = true)]
        void RemoveWindow(UiKey remoteViewId);

        [Obsolete("Please use RemoveWindow instead, left only for backward compatibility")]
        [OperationContract(IsOneWay = true)]
        void CloseWindow(UiKey remoteViewId);

        [OperationContract(IsOneWay = true)]
        [Obsolete("WARNING workspaceId is left only for compatibility reasons")]
        void SaveAndCloseWorkspace(UiKey workspaceId);

        [OperationContract(IsOneWay = true)]
        [Obsolete("WARNING workspaceId is left only for compatibility reasons")]
        void CloseWorkspaceWithoutSaving(UiKey workspaceId);

        [OperationContract(IsOneWay = true)]
        [Obsolete("WARNING workspaceId is left only for compatibility reasons")]
        void SaveWorkspace(UiKey workspaceId);

        [OperationContract(IsOneWay = true)]
        [Obsolete("WARNING workspaceId is left only for compatibility reasons")]
        void ChangeAutoSaveState(UiKey workspaceId);

        [OperationContract(IsOneWay = true)]
        void ConfirmWorkspaceExit(UiKey workspaceId, UiKey setId);

        /// <summary>
        /// A Begin/End async pair exposed as one operation named GetContainingWindowSize; the End
        /// method needs no attribute and returns a nullable Size.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetContainingWindowSize(UiKey remoteViewId, AsyncCallback callback, object asyncState);
        Size? EndGetContainingWindowSize(IAsyncResult completedTask);
        [OperationContract(IsOneWay = true)]
        void ClosingActionPerformed(UiKey remoteViewId);
        
        [OperationContract(IsOneWay = true)]
        void SetTabBadge(UiKey remoteViewId, ITabBadge badge);

        [OperationContract]
        bool GetIsTopmost(UiKey remoteViewId);

        [OperationContract(IsOneWay = true)]
        void SetTabStatusColor(UiKey remoteViewId, TabStatusColor tabStatusColor);
    }
}
