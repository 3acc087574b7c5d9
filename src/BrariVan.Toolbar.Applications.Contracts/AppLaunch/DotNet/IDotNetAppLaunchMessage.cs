using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet
{
    /// <summary>
    /// Launch message of a .NET packaged app; visitors tell it apart by this type.
    /// </summary>
    public interface IDotNetAppLaunchMessage : IPackagedAppLaunchMessage
    {
    }
}
