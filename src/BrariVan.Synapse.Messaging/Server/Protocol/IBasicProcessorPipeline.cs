/*
 * A versioned pipeline that publishes requests to observers, accepts responses through Handle and
 * drops connections; its Start methods are declared in derived interfaces.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal interface IBasicProcessorPipeline : IDisposable, IObservable<Model.Request.Request>
    {
        int Version { get; }

        void Handle(Model.Request.Response response);
        void Drop(IMessagingConnection connection);
    }
}
