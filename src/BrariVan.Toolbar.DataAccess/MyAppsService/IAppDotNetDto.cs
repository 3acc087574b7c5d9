/*
 * The .NET-specific part of an app: its plugins.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppDotNetDto
    {
        IPluginDto[] Plugins { get; }
    }
}
