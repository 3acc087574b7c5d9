using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;

/// <summary>
/// Creates the toolbar's own Plexus client (ToolbarClient), as PlexusBrokerAutofacModule registers
/// ToolbarClientFactory and ClientRepositoryFactory takes it.
/// </summary>
internal interface IToolbarClientFactory : IPlexusApiClientFactory<IToolbarClient>
{
}
