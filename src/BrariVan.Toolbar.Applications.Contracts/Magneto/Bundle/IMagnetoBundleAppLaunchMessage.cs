using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle
{
    /// <summary>
    /// Launch message of a Magneto bundle app; visitors tell it apart by this type.
    /// </summary>
    public interface IMagnetoBundleAppLaunchMessage : IPackagedAppLaunchMessage
    {
    }
}
