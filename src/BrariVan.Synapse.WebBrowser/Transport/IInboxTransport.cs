/*
 * Exposes incoming request messages as an observable stream for subscribers.
 */
using System;
using BrariVan.Synapse.WebBrowser.Transport.Message;

namespace BrariVan.Synapse.WebBrowser.Transport
{
    public interface IInboxTransport
    {
        IObservable<IRequestMessage> Messages { get; }
    }
}
