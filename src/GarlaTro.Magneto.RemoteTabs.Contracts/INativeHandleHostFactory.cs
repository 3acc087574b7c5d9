/*
 * Creates a host descriptor for a native handle service at an address, optionally with an
 * extension channel id.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public interface INativeHandleHostFactory
    {
        NativeHandleHostDescriptor Create<T>(T service, string address, string extensionChannelId = null)
            where T : INativeHandleContractService;
    }
}
