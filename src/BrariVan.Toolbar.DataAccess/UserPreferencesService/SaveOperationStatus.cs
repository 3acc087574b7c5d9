/*
 * Outcomes of a preferences save, from success to several failure or resync cases.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public enum SaveOperationStatus
    {
        Success,
        FullUpdateRequired,
        ServerError,
        SynchronizationRequired,
        ToolbarNotAuthenticated
    }
}
