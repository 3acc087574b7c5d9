/*
 * A disposable communication host whose handler receives a transport connection together with an
 * application instance reference.
 */
using System;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{
    public interface IMultiMachineServerHost : ICommunicationObject, IDisposable
    {
        void SetClientConnectionHandler(Action<IConnection, IApplicationInstanceReference> clientConnectionHandler);
    }
}
