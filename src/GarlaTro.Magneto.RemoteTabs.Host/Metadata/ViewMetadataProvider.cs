/*
 * Registers the remote tab view, a desktop view builder for it, and a singleton whose construction
 * merges shared flyout and layout dialog resource dictionaries into the application's resources.
 * The builder joins the view model factory, the RemoteView content view and the
 * RemoteViewsSerializer layout under the remote view host factory key. The resource singleton is
 * tied to the theme prerequisite.
 */
using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.RemoteTabs.Host.View;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata;

[ExcludeFromCodeCoverage]
public class ViewMetadataProvider : BaseRegistrationMetadataProvider
{
    protected override void Initialize()
    {
        Register<RemoteView>();
        // The instance is wanted only for what its constructor does; it has no other members, and
        // Requires ties its creation to the theme prerequisite.
        RegisterSingleton( () => new ViewTemplateInitializer() ).Requires( WellKnownUiPrerequisites.Theme );
        // Remote tabs open only on an explicit show request, start at a 100 by 100 size with Manual
        // sizing (which keeps them dockable), and persist their layout under the V1 state key
        // through RemoteViewsSerializer, so changing the key orphans saved layouts.
        RegisterBuilder( Builders.WithDesktop()
                                 .AddView<IRemoteViewVm, IViewController, IPrerequisiteCallbackContext, ViewBuilder<IRemoteViewVm>>( new ViewBuilder()
                                                                                                               .WithContent<IRemoteViewModelPromise, IRemoteViewVm>( new Prerequisite<IFactory<IRemoteViewModelPromise, IRemoteViewVm>>() )
                                                                                                               .WithContentView<RemoteView>( new Prerequisite<RemoteView>() )
                                                                                                               .WithLayout<RemoteViewModelState, RemoteViewsSerializer>(WellKnowRemoteViewModelStateKeys.RemoteViewModelStateKeyV1,
                                                                                                                                                                        new Prerequisite<RemoteViewsSerializer>())
                                                                                                               .WithSizeMode( SizingMode.Manual )
                                                                                                               .WithSize( 100D, 100D )
                                                                                                               .WithExplicitShowRequest()
                                                                                                               .AsFactory( WellKnownUiKeys.RemoteViewHostFactoryKey ) ) );
    }

    /// <summary>
    /// All of its work happens in the constructor, which appends seven resource dictionaries to
    /// Application.Current.Resources; every instance created appends them again.
    /// </summary>
    private class ViewTemplateInitializer
    {
        public ViewTemplateInitializer()
        {
            // Order matters for WPF merged dictionaries: a key defined in a later dictionary takes
            // precedence over the same key in an earlier one.
            RegisterResource( "/BrariVan;component/View/FlyoutConfirmationsView.xaml" );
            RegisterResource( "/BrariVan;component/View/ShareLayoutView.xaml" );
            RegisterResource( "/BrariVan;component/View/WindowRenameView.xaml" );
            RegisterResource("/BrariVan;component/View/WindowSaveAsView.xaml");
            RegisterResource( "/BrariVan;component/View/CloseLayoutView.xaml" );
            RegisterResource( "/BrariVan;component/View/SwitchLayoutView.xaml" );
            RegisterResource( "/BrariVan;component/View/RenameLayoutView.xaml" );
        }

        /// <summary>
        /// Each path is a relative URI naming a XAML file in the BrariVan component. A resource
        /// that cannot be loaded raises an exception when Source is set, and any dictionaries
        /// merged before it stay in place.
        /// </summary>
        private void RegisterResource(string relativeResourceUrl)
        {
            var resourceDictionary = new ResourceDictionary { Source = new Uri(relativeResourceUrl, UriKind.Relative ) };
            // Application.Current must already exist, and its resources belong to the UI thread,
            // so this has to run there. The added dictionary is visible application-wide.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add( resourceDictionary );
        }
    }
}
