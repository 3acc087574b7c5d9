/*
 * Enumerates window events: saving, opening, closing, and adding to or removing from favorites.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public enum WindowEventType
    {
        Saved,
        Opened,
        Closed,
        AddedToFavorites,
        RemovedFromFavorites
    }
}
