/*
 * Builds a Plexus client repository for a given broker working directory.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

internal interface IClientRepositoryFactory
{
    IPlexusClientRepository Create(string brokerWorkingDir);
}
