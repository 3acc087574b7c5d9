/*
 * Reasons a launch is refused; ILaunchable exposes this as a nullable value.
 */
namespace BrariVan.Toolbar.Applications.Contracts
{
    public enum LaunchRestrictionReason
    {
        NoPermissions,
        NotAllowedInCurrentEnvironment,
        NotInstalled,
        Requrires64BitOS
    }
}
