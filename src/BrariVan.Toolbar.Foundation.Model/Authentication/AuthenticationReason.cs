/*
 * Why an authentication upgrade is requested; this is passed to the upgrade service.
 */
namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public enum AuthenticationReason
    {
        UpgradeAuthenticationLevel,
        ActivateLockedApp,
        StartPseudoLockedApp,
    }
}
