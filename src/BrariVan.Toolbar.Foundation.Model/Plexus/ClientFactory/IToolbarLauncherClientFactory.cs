using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;

/// <summary>
/// Creates the toolbar launcher's Plexus client (ToolbarLauncherClient), as PlexusBrokerAutofacModule registers
/// ToolbarLauncherClientFactory and ClientRepositoryFactory takes it.
/// </summary>
internal interface IToolbarLauncherClientFactory : IPlexusApiClientFactory<IToolbarLauncherClient>
{
}
