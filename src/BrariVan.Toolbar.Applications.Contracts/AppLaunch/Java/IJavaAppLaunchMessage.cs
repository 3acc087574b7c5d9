/*
 * Launch message carrying the same Java details type as IJavaApp.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java
{
    public interface IJavaAppLaunchMessage : ILaunchMessage
    {
        IJavaAppLaunchDetails JavaAppDetails { get; }
    }
}
