/*
 * Contract returning the theme as a string and whether the Aero theme is used.
 */
namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    public interface IThemeTypeService
    {
        string GetTheme();

        bool IsAeroThemeUsed();
    }
}
