namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Where a discovery looks: this machine's broker, remote brokers, or both.
    /// </summary>
    public enum DiscoveryLocation
    {
        None = 0,
        Local = 1,
        Remote = 2,
        All = 3,
        Anywhere = All
    }
}
