/*
 * Names the two main user interface kinds; Toolbar is the zero default.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch
{
    public enum MainUiType
    {
        Toolbar,
        Pandora
    }
}
