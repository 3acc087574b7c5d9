/*
 * Creates a preferences client for an additional path and a client name.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferencesServiceClientFactory
    {
        IUserPreferencesServiceClient Create(string additionalPath, string clientName);
    }
}
