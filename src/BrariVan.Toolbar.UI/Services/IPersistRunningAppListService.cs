/*
 * Contract to start listening so the running app list can be persisted.
 */
namespace BrariVan.Toolbar.UI.Services
{
    internal interface IPersistRunningAppListService
    {
        void StartListening();
    }
}
