/*
 * Enumerates the two main user interface kinds, Toolbar and Pandora.
 */
namespace BrariVan.Toolbar.Foundation.Configuration.AppLaunch
{
    public enum MainUiType
    {
        Toolbar,
        Pandora
    }
}
