namespace BrariVan.Toolbar.Foundation.MISService
{
    /// <summary>
    /// How a web SSO session was obtained; reported with the session's analytics events.
    /// </summary>
    public enum WebSsoConnectionType
    {
        Undefined,
        Unknown,
        Tbws,
        Direct,
        WebSSO
    }
}
