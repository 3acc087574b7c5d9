/*
 * Declares the host-wide dispatcher for remote views. Most per-view methods take a UiKey naming
 * the view and mirror the operations on IRemoteViewController. TryGetRemoteAreaController returns
 * that controller for an area id. RegisterArea pairs an area id with a RemoteAreaContext, and
 * RegisterRestoringComponent pairs one with an IRemoteViewRestorationContext. Window and workspace
 * actions come paired with events, for example SaveWorkspace with SaveWorkspaceRequested and
 * CloseAllViews with CloseAllViewsRequested. Subscribers to those events receive the window, key
 * or plain notification.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System;
	using System.AddIn.Contract;
	using System.Threading.Tasks;
	using System.Windows;
	using BrariVan.Shell.Contracts;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;
	using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
	using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
	using GarlaTro.UI.Windows;

	internal interface IRemoteViewsController {
		void Produce(RemoteViewRegistrationRequest request);
		bool Show(UiKey remoteViewId);
		bool Hide(UiKey remoteViewId);
		void SetTitle(string title, UiKey remoteViewId);
		void ChangeClientMenuVisibility(bool visible, UiKey remoteViewId);
		void SetViewButtons(ViewButtons viewButtons, UiKey remoteViewId);
		void SetCanBeClosed(bool canBeClosed, UiKey remoteViewId);
		void CloseClient(UiKey remoteViewId);
		void SetSizingMode(SizingMode sizingMode, UiKey remoteViewId);
		void SetIsSizeControlled(bool isSizeControlled, UiKey remoteViewId);
		void SetSizeToContent(SizeToContent sizeToContent, UiKey remoteViewId);
		void SetMinSize(Size size, UiKey remoteViewId);
		void SetMaxSize(Size size, UiKey remoteViewId);
		void SetSize(Size size, UiKey remoteViewId);
		bool Activate(UiKey remoteViewId);
		bool BringToFront(UiKey remoteViewId);
		bool ShowInactive(UiKey remoteViewId);
		/// <summary>
		/// Takes the content, factory and family keys and the serialization flag that
		/// IRemoteViewController exposes as settable properties.
		/// </summary>
		void AssocatedWithTab(UiKey remoteViewId, UiKey remoteContentKey, UiKey remoteContentFactoryKey, UiKey familyKey, bool isContentSerializationSupported);
		IRemoteViewController TryGetRemoteAreaController(UiKey areaId);
		void RegisterRestoringComponent(UiKey areaId, IRemoteViewRestorationContext restorationContext);
		void RegisterArea(UiKey areaId, RemoteAreaContext areaContext);
		void SetIcon(UiKey remoteViewId, byte[] iconBytes);
		nint GetHwnd(UiKey remoteViewId);
		void SetLayoutSize(UiKey remoteViewId, Size size);
		void StartAttractingAttention(UiKey remoteViewId);
		void StopAttractingAttention(UiKey remoteViewId);
		void SetContentSize(UiKey remoteViewId, Size desiredContentSize);
		void SetFlashingOptions(UiKey remoteViewId, FlashingDescriptor flashingDescriptor);
		void SetWindowState(UiKey remoteViewId, WindowState windowState);
		void OnClicked(UiKey remoteViewId);
		Task<SerializedRemoteAreaLayout> GetAreaLayout(UiKey areaId);
		void ActivateWindow(UiKey windowId);
		/// <summary>
		/// ToggleTopmost takes no target state, so a caller that needs the current state reads it
		/// through GetIsTopmost.
		/// </summary>
		void ToggleTopmost(UiKey windowId);
		void SaveAndCloseWindow(UiKey windowId);
		void RemoveWindow(UiKey remoteViewId);
		/// <summary>
		/// RaiseOnBeforeClose and RaisePerformClosingAction are keyed by area id, while
		/// ClosingActionPerformed is keyed by remote view id.
		/// </summary>
		AreaBeforeCloseResult RaiseOnBeforeClose(UiKey areaId);
		void RaisePerformClosingAction(UiKey areaId);
		void ClosingActionPerformed(UiKey remoteViewId);
		/// <summary>
		/// Returns a nullable Size, so callers must handle a result that has no size.
		/// </summary>
		Task<Size?> GetContainingWindowSize(UiKey remoteViewId);
		void CloseArea(UiKey remoteViewId);


		/// <summary>
		/// A new set of controller is created.
		/// The component e.g. tab must be created and annotated with controllers VMs
		/// </summary>
		event Action<IRemoteViewControllerSet> NewAreaBound;

		/// <summary>
		/// Activate the unknown window.
		/// </summary>
		event Action<UiKey> ActivateUnknownWindow;
		/// <summary>
		/// The remove and close window events carry the IWindow itself, whereas
		/// SaveAndCloseWindowRequested carries only its key.
		/// </summary>
		event Action<IWindow> RemoveWindowRequested;
		event Action<IWindow> CloseWindowRequested;
		event Action<UiKey> SaveAndCloseWindowRequested;
		void SaveAndCloseWorkspace();
		event Action SaveAndCloseWorkspaceRequested;
		event Action CloseWorkspaceWithoutSavingRequested;
		event Action SaveWorkspaceRequested;
		event Action<UiKey> ExitWorkspaceWithConfirmationRequested;
		event Action<UiKey> AreaClosingActionPerformed;
		void CloseWorkspaceWithoutSaving();
		void SaveWorkspace();
		void ExitWorkspaceWithConfirmation(UiKey setId);
		event Action CloseAllViewsRequested;
		/// <summary>
		/// Takes several area ids in one array rather than one call per area.
		/// </summary>
		void MarkAreasAsDead(UiKey[] areaIds);
		void CloseAllViews();
		
		void SetTabBadge(UiKey remoteViewId, ITabBadge badge);
		
		void SetTabStatusColor(UiKey remoteViewId, TabStatusColor tabStatusColor);

		bool GetIsTopmost(UiKey remoteViewId);
	}
}
