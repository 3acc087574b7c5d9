namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
	using System;
	using System.Threading.Tasks;
	using System.Windows;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;

	/// <summary>
	/// The remote view proxy strategy. It is responsible to convert requests performed on the host view model e.g. Menu_ItemClick and proxying them to client
	/// </summary>
	internal interface IRemoteViewVmStrategy : IDisposable {

		/// <summary>
		/// Shows the window.
		/// </summary>
		void ShowWindow();

		/// <summary>
		/// Closes the window.
		/// </summary>
		void CloseWindow();

		/// <summary>
		/// Stops the viewing.
		/// </summary>
		void StopViewing();

		/// <summary>
		/// Brings the view to the top
		/// </summary>
		void BringToFront();
		void ShowInactive();
		void SetIcon(byte[] iconBytes);
		nint GetHandle();
		void SetWindowState(WindowState windowState);

		/// <summary>
		/// With skipSizeParamsOnce set, the next size parameters are skipped once. The size may be
		/// null.
		/// </summary>
		void SetWindowSize(in Size? size, bool skipSizeParamsOnce);

		void SetLayoutSize(Size size);
		void StartAttractingAttention();
		void StopAttractingAttention();
		/// <summary>
		/// Reports the desired content size once the client content has rendered.
		/// </summary>
		void Rendered(Size desiredContentSize);
		void SetFlashingOptions(FlashingDescriptor flashingDescriptor);
		Task<SerializedRemoteAreaLayout> GetLayout();
		/// <summary>
		/// Applies the host's current state to the remote view.
		/// </summary>
		void Synchronize();
		Task<Size?> GetContainingWindowSize();
		void PropagateAreaIdToClient(UiKey hostAreaId);
		string GetUserEmail();
		OnBeforeCloseWarningDto RaiseOnBeforeClose();
		void RaisePerformClosingAction();
	}
}
