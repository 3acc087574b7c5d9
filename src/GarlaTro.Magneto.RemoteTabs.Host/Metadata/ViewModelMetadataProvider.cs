/*
 * Registers the remote tab view model factory with the container, along with the loading progress
 * view model, an overlay behavior strategy selector and three flyout view model factories.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata;


[ExcludeFromCodeCoverage]
public class ViewModelMetadataProvider : BaseRegistrationMetadataProvider
{
    protected override void Initialize()
    {
        // Only this factory and the workspace flyout factory receive the UI task factory through a
        // dependency override.
        RegisterFactory<IRemoteViewModelPromise, IRemoteViewVm, RemoteViewVm>().WithDependencyOverride( WellKnownUiPrerequisites.UiTaskFactory );
        Register<ILoadingProgressViewModel, LoadingProgressViewModel>();
        RegisterSingleton<IOverlayWindowBehaviorStrategySelector, OverlayWindowBehaviorStrategySelector>();
        RegisterSingleton<IWorkspaceFlyoutViewModelFactory, WorkspaceFlyoutViewModelFactory>().WithDependencyOverride( WellKnownUiPrerequisites.UiTaskFactory );
        RegisterSingleton<ILayoutSharingFlyoutViewModelFactory, LayoutSharingFlyoutViewModelFactory>();
        RegisterSingleton<IWindowRenameFlyoutViewModelFactory, WindowRenameFlyoutViewModelFactory>();
    }
}
