/*
 * Marker event with no data, so a subscriber can only react to the fact that it was published.
 */
namespace BrariVan.Shell.Contracts
{
    public sealed class OpenPreferencesEvent
    {
    }
}
