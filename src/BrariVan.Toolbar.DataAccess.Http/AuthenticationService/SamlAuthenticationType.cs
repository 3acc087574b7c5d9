namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Mapped from MIS SecurIDState
    /// </summary>
    public enum SamlAuthenticationType
    {
        /// <summary>
        /// Unknown is zero, so it is the default for an unset value.
        /// </summary>
        Unknown = 0,
        Kerberos = 1,
        Password = 2,
        TimeSyncToken = 3,
        TlsClient = 4
    }
}
