/*
 * Declares creation of a proxy connection repository with no arguments.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IProxyConnectionRepositoryFactory
{
    IProxyConnectionRepository Create();
}
