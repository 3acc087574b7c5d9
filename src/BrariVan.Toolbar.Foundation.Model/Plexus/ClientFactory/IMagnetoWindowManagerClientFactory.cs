using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;

/// <summary>
/// Creates the Magneto window manager's Plexus client (079's MagnetoWindowManagerClient), as PlexusBrokerAutofacModule
/// registers MagnetoWindowManagerClientFactory and ClientRepositoryFactory takes it.
/// </summary>
internal interface IMagnetoWindowManagerClientFactory : IPlexusApiClientFactory<IMagnetoWindowManagerClient>
{
}
