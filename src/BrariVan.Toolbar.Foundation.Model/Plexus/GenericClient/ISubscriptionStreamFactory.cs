/*
 * Creates a subscription stream from a method, its reference, a generic client, the encoded
 * request bytes and an encoder.
 */
using Plexus.Interop;
using Plexus.Interop.Metamodel;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface ISubscriptionStreamFactory
{
    ISubscriptionStream Create(IMethod method, MethodReference methodReference, IGenericPlexusClient client, byte[] data, IMessageEncoder encoder);
}
