/*
 * Declares the control surface for one remote view. It covers identifying keys, showing and
 * hiding, title, icon, menu and view buttons, sizing rules, window state, attention and flashing
 * effects, layout retrieval and the close handshake. Show, Hide, Close, Activate, BringToFront and
 * ShowInactive return a bool that callers can check. The interface is IDisposable, so whoever
 * holds it must dispose it.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System;
	using System.Threading.Tasks;
	using System.Windows;
	using BrariVan.Shell.Contracts;
	using BrariVan.Shell.Core.Modularity;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;

	internal interface IRemoteViewController : IDisposable {

		UiKey RegionKey { get; }
		UiKey RemoteContentContainerKey { get; }

		/// <summary>
		/// Unlike RegionKey and RemoteContentContainerKey, the content, factory and family keys and
		/// the serialization flag have setters, so they can be assigned after the controller
		/// exists.
		/// </summary>
		UiKey RemoteContentKey { get; set; }
		UiKey RemoteContentFactoryKey { get; set; }
		UiKey RemoteContentFamilyKey { get; set; }
		bool IsContentSerializationSupported { get; set; }


		IRemoteViewControllerSet ControllerSet { get; }

		void InitializeMenu();

		bool Show();
		bool Hide();

		void SetTitle(string title);
		void SetMenuVisibility(bool value);
		void SetViewButtons(ViewButtons viewButtons);
		void SetCanBeClosed(bool canBeClosed);
		bool Close();
		void CloseRemoteView();

		void SetIsSizeControlled(bool isSizeControlled);
		void SetSizeToContent(SizeToContent sizeToContent);
		void SetSizingMode(SizingMode sizingMode);
		void SetMinSize(Size size);
		void SetMaxSize(Size size);
		void SetSize(Size size);
		bool Activate();
		bool BringToFront();
		bool ShowInactive();

		string GetTitle();
		void SetIcon(byte[] iconBytes);
		byte[] GetLastIconBytes();
		WindowState GetLastWindowState();
		void InitializeHwndOverlay();
		nint GetHwnd();
		void SetLayoutSize(Size size);
		void StartAttractingAttention();
		void StopAttractingAttention();
		void SetContentSize(Size desiredContentSize);
		void SetFlashingOptions(FlashingDescriptor flashingDescriptor);
		void SetWindowState(WindowState windowState);
		Task<SerializedRemoteAreaLayout> GetLayout();
		/// <summary>
		/// Takes a WindowState, such as the value GetLastWindowState returns.
		/// </summary>
		void Synchronize(WindowState lastWindowState);
		void CloseWindow();
		void SkipSizeParametersOnce();
		Task<Size?> GetContainingWindowSize();
		void PropagateAreaIdToClient(UiKey hostAreaId);
		/// <summary>
		/// Unlike IRemoteClientServiceFacade.RaiseOnBeforeClose, which returns an
		/// OnBeforeCloseWarningDto, this takes the area id and returns an AreaBeforeCloseResult.
		/// </summary>
		AreaBeforeCloseResult RaiseOnBeforeClose(UiKey areaId);
		void RaisePerformClosingAction();
	}
}
