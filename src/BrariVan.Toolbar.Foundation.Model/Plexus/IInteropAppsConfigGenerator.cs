/*
 * Declares building an apps configuration, which is returned as a string.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus;

internal interface IInteropAppsConfigGenerator
{
    string GenerateAppsConfig();
}
