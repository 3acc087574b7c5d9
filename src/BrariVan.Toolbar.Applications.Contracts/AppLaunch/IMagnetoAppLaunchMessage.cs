/*
 * Launch message for Magneto apps; SkipAreaPreparation is a method rather than a property, so
 * implementations may compute it on every call.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch
{
    public interface IMagnetoAppLaunchMessage:ILaunchMessage
    {
        IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }

        string ProvidedInnerLayout { get; }
        bool SkipAreaPreparation();
        bool IsTopmost { get; }
    }
}
