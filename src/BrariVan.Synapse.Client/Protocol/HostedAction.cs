/*
 * Contracts for actions hosted by this client: a one-shot action returns one byte array per call,
 * and a streaming action returns an observable sequence of byte arrays.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol
{
    public interface IHostedAction
    {
        ActionMetadata Metadata { get; }

        Task<byte[]> Invoke(byte[] message, IInvocationContext invocationContext);
    }

    public interface IHostedStreamingAction
    {
        ActionMetadata Metadata { get; }

        IObservable<byte[]> Invoke(byte[] message, IInvocationContext context);
    }
}
