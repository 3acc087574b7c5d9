namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

/// <summary>
/// The Plexus clients the toolbar's own services use (ClientProvider serves them); the id
/// registrator takes the toolbar client from it.
/// </summary>
public interface IClientProvider : IToolbarClientProvider
{
}
