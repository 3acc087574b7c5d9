/*
 * Forwards a raw multi-machine call payload to the Synapse host. The bytes are wrapped in a blob
 * message and sent through the toolbar client of the injected connection.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan;
using BrariVan.Toolbar.Foundation;
using BrariVan.Scaffolding;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    internal sealed class MultiMachineServiceConsumer : IMultiMachineServiceConsumer
    {
	    private static readonly ILog Log = LogManager.GetLogger<MultiMachineServiceConsumer>();
        private readonly ISynapseConnection _synapseConnection;

        public MultiMachineServiceConsumer(ISynapseConnection synapseConnection)
        {
            _synapseConnection = synapseConnection;
        }

        public async Task HandleMultiMachineCall(byte[] bytes)
        {
            Log.InfoFormat("Invoking Host.HandleMultiMachineCall");
            var multiMachineCallMessage = BlobMessage1.NewBuilder().SetData(bytes).Build();
            // With SynapseConnection, Client throws SynapseNotInitializedException until
            // Initialize has connected the toolbar client.
            await _synapseConnection.Client.Host1.HandleMultiMachineCall1(multiMachineCallMessage);
        }
    }
}
