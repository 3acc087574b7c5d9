namespace BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models
{
    /// <summary>
    /// Values are explicit, so reordering members keeps stored numbers stable; only six members
    /// have a label and icon.
    /// </summary>
    public enum LoginType
    {
        Password = 0,
        AzureMFA = 1,
        SecurId = 2,
        NorteNo = 3,
        Digipass = 4,
        Smartcard = 5,
        IntegratedWindowsAuthentication = 6,
        BotIWA = 7,
        WebSsoLess = 8,
        LinkedSecondaryLogin = 9,
        /// <summary>
        /// A local user signed in without the server; the updater skips gradual rollouts for it.
        /// </summary>
        LocalAnonymous = 10,
        Kerberos = 11,
        OIDC = 12,
        EssoLogin = 13,
        ChangeOldPassword = 14,
        Nsids = 15
    }
}
