using System;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     What a discovery returns for each candidate: one proxy for the service (instance 0),
    ///     one proxy per running instance, or both.
    /// </summary>
    [Flags]
    public enum DiscoveryMode
    {
        Service = 1,
        ServiceInstances = 2,
        Default = Service,
        SingleServerSingleInstance = Service,
        Online = ServiceInstances
    }
}
