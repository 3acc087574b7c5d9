/*
 * Combines response handling with disposal and an explicit Start call.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model
{

    internal interface IOrchestration : IDisposable, IModelResponseHandler
    {
        void Start();
    }
}
