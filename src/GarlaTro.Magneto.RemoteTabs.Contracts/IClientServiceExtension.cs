namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Marks a service contract that a client's native handle host publishes beside its
    /// <see cref="INativeHandleContractService"/>, each on its own extension endpoint.
    /// </summary>
    public interface IClientServiceExtension
    {
    }
}
