/*
 * Initial window state for an app: default or maximized.
 */
namespace BrariVan.Toolbar.DataAccess
{
    public enum AppInitialWindowState
    {
        Default,
        Maximized
    }
}
