namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System.Reactive.Subjects;
	using BrariVan.Shell.Core.Modularity;
	using BrariVan.Shell.Contracts.Modularity.Controllers;
	using BrariVan.Shell.Contracts.Modularity.Metadata;
	using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
	using GarlaTro.UI.Contracts.Modularity;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;
	using GarlaTro.UI.Contracts.Modularity.Controllers;
	using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
	using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
	using GarlaTro.UI.Modularity.ComponentParts;
	using GarlaTro.UI.Windows;

	/// <summary>
	/// The controllers, providing access to client features
	/// </summary>
	internal interface IRemoteViewControllerSet {

		/// <summary>
		/// Gets the remote view vm.
		/// </summary>
		IRemoteViewVm RemoteViewVm { get; }

		/// <summary>
		/// Gets the icon component part.
		/// </summary>
		IIconComponentPart IconComponentPart { get; }

		/// <summary>
		/// Gets the activation controller.
		/// </summary>
		IActivationController ActivationController { get; }

		/// <summary>
		/// Gets the selection controller.
		/// </summary>
		ISelectionController SelectionController { get; }

		/// <summary>
		/// Gets the size controller.
		/// </summary>
		ISizeComponentController SizeController { get; }


		/// <summary>
		/// Controller used when the host is the one that sets the component's size.
		/// </summary>
		IControlledSizeComponentController ResizeController { get; }

		/// <summary>
		/// Gets the closing controller.
		/// </summary>
		IClosingController ClosingController { get; }

		/// <summary>
		/// Close requests that can involve the user, kept apart from plain closing.
		/// </summary>
		IUserAwareCloseRequestController UserAwareCloseRequestController { get; }

		/// <summary>
		/// Gets the view buttons controller.
		/// </summary>
		IViewButtonsComponentPart ViewButtonsController { get; }

		/// <summary>
		/// Gets the menu controller.
		/// </summary>
		IMenuComponentController MenuController { get; }

		/// <summary>
		/// Gets the title controller.
		/// </summary>
		ITitleController TitleController { get; }

		/// <summary>
		/// Gets the visibility controller.
		/// </summary>
		IVisibilityController VisibilityController { get; }

		/// <summary>
		/// Gets the window.
		/// </summary>
		IConnectableObservable<IWindow> WindowFeed { get; }


		/// <summary>
		/// Gets a value indicating whether the restored for host tab.
		/// </summary>
		bool IsHostTabRestoredFromLayout { get; }

		/// <summary>
		/// Gets the component metadata.
		/// </summary>
		ComponentMetadata ComponentMetadata { get; }

		/// <summary>
		/// Resolves the window strategy controller part.
		/// </summary>
		IWindowStrategyControllerPart ResolveWindowStrategyControllerPart();

		/// <summary>
		/// Resolves the window.
		/// </summary>
		IWindow ResolveWindow();

		/// <summary>
		/// Gets the content serialization part.
		/// </summary>
		IContentSerializerPart ContentSerializationPart { get; }

		/// <summary>
		/// Gets the content size controller.
		/// </summary>
		IContentSizeComponentController ContentSizeController { get; }

		/// <summary>
		/// Gets the attention/flash/effects controller
		/// </summary>
		IVisualEffectsComponentController VisualEffectsComponentController { get; }

		/// <summary>
		/// Gets the UI component of e.g. tab.
		/// </summary>
		IUiComponent UiComponent { get; }

		/// <summary>
		/// Unwraps the view model.
		/// </summary>
		void UnwrapVm();

		/// <summary>
		/// Gets a value indicating whether the VM is unwrapped, allowing operations on VM to work.
		/// </summary>
		bool IsVmUnwrapped { get; }

		/// <summary>
		/// Gets the container state controller.
		/// </summary>
		IContainerStateController ContainerStateController { get; }

		/// <summary>
		/// Tracks whether the title set on the host overrides the client's own title.
		/// </summary>
		ITitleOverrideController TitleOverrideController { get; }

		/// <summary>
		/// Badge and status colour shown on the tab of this component.
		/// </summary>
		ITabBadgeController BadgeController { get; }
		ITabStatusColorController TabStatusColorController { get; }
	}
}
