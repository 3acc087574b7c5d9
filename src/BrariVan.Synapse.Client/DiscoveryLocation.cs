namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Where a discovery looks: this machine's broker, remote brokers, or both (All, also named
    ///     Anywhere and Global by callers).
    /// </summary>
    public enum DiscoveryLocation
    {
        None = 0,
        Local = 1,
        Remote = 2,
        All = 3,
        Anywhere = All,
        Global = All
    }
}
