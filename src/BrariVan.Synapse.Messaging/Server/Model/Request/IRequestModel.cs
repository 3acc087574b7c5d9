/*
 * Holds request contexts keyed by Guid. Contexts are added, looked up with TryGet, and handled
 * when an application connection drops. It also turns fault messages into responses and lets
 * observers receive responses.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using Response = BrariVan.Synapse.Messaging.Server.Model.Request.Response;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IRequestModel : IDisposable
    {
        void Add(IRequestContext context);

        bool TryGet(Guid id, out IRequestContext context);
        void HandleConnectionDrop(IApplicationConnection connection);

        Task<Response> HandleFaulted(IFaultMessage message, IApplicationConnection connection);

        IDisposable SubscribeResponseHandler(IObserver<Response> observer);
    }
}
