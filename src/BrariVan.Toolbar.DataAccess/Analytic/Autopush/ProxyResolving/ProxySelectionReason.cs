namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.ProxyResolving
{
    /// <summary>
    /// The reason recorded when a proxy address is chosen. Each value names the branch of the
    /// resolution that decided the outcome.
    /// </summary>
    public enum ProxySelectionReason
    {
        /// <summary>
        /// A proxy is manually pre-configured.
        /// </summary>
        PreconfiguredManual,

        /// <summary>
        /// Direct connection is handled by a proxy process itself.
        /// </summary>
        PreconfiguredDirect,

        /// <summary>
        /// The value of LocalBypassCheckDisableByFlag is true that disables any local bypass checks. 
        /// </summary>
        LocalBypassCheckDisableByFlag,

        /// <summary>
        /// The value of ForciblyFallbackToManualFlag is true that disables any local bypass checks.
        /// </summary>
        ForciblyFallbackToManualFlag,

        /// <summary>
        /// The host is internal, i.e we can expect a direct connection
        /// </summary>
        InternalLocation,

        /// <summary>
        /// TBWS proxy url (configured or resolved) is being bypassed
        /// </summary>
        TbwsProxyResolvedAsDirect,

        /// <summary>
        /// Connectivity checks urls resolve to the same proxy with TBWS
        /// </summary>
        ConnectivityChecksSameAsTbwsProxy,

        /// <summary>
        /// Connectivity checks urls resolve to a different but still a non-direct proxy
        /// </summary>
        ConnectivityChecksDifferentFromTbwsProxy,

        /// <summary>
        /// Plexus URI is not being bypassed by system proxy
        /// </summary>
        PlexusUriNotBypassedBySystemProxy
    }
}
