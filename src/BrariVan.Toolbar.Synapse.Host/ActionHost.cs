/*
 * Serves the calls that the remote side makes into this process over the connection
 * HostClientFactory opens, where one instance is registered per connection. Each request method
 * awaits a single injected collaborator, then answers with the shared VoidMessage1.Instance. A
 * failure in that collaborator faults the returned task instead of producing the void reply. The
 * two stream methods return observables: application maps are rebuilt as messages on every
 * emission, and events are passed through from ISynapseEvents as they arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using BrariVan.Toolbar.Synapse.Host.MultiMachine;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal sealed class ActionHost : IHost1ActionHost
    {
        private readonly IMultiMachineRequestProcessor _machineRequestProcessor;
        private readonly ISynapseHostApp _synapseHostApp;
        private readonly IInteropConfigurationProvider _interopConfiguraitonProvider;
        private readonly ISynapseEvents _synapseEvents;

        public ActionHost(
            IMultiMachineRequestProcessor machineRequestProcessor, 
            ISynapseHostApp synapseHostApp,
            IInteropConfigurationProvider interopConfiguraitonProvider,
            ISynapseEvents synapseEvents)
        {
            _machineRequestProcessor = machineRequestProcessor;
            _synapseHostApp = synapseHostApp;
            _interopConfiguraitonProvider = interopConfiguraitonProvider;
            _synapseEvents = synapseEvents;
        }

        public async Task<VoidMessage1> HandleMultiMachineCall1(
            BlobMessage1 message,
            IInvocationContext invocationContext)
        {
            // The payload bytes are handed to the processor unchanged, and the reply is sent only
            // after processing has finished.
            await _machineRequestProcessor.ProcessRequest(message.Data);
            return VoidMessage1.Instance;
        }

        public async Task<VoidMessage1> PrepareToShutdown1(
            VoidMessage1 message,
            IInvocationContext invocationContext)
        {
            // The reply waits until shutdown preparation completes, so the caller can treat the
            // answer as a signal that the host is ready.
            await _synapseHostApp.PrepareToShutdown();
            return VoidMessage1.Instance;
        }

        public async Task<VoidMessage1> FlushEvents1(
            VoidMessage1 message,
            IInvocationContext invocationContext)
        {
            await _synapseHostApp.FlushEvents();
            return VoidMessage1.Instance;
        }

        public IObservable<ApplicationMapMessage1> GetApplicationMapStream1(
            VoidMessage1 message,
            IInvocationContext invocationContext)
        {
            // Every map the source emits is converted as a whole, so subscribers receive a full
            // snapshot each time rather than the changes since the last one.
            return _interopConfiguraitonProvider.ApplicationMapSource.Select(Convert);
        }

        public IObservable<EventMessage1> GetEventStream1(
            VoidMessage1 message,
            IInvocationContext invocationContext)
        {
            // The stream is returned without filtering or conversion, so subscribers see exactly
            // what ISynapseEvents emits.
            return _synapseEvents.GetEventStream();
        }

        #region Private methods

        /// <summary>
        /// Builds one item message per entry of GetAllItems, copying only the component id and the
        /// application key. An empty map yields a message with no items. The Select is deferred, so
        /// the items are created only when the sequence is enumerated.
        /// </summary>
        private static ApplicationMapMessage1 Convert(IApplicationMap map)
        {
            return ApplicationMapMessage1.NewBuilder()
                .SetItems(map.GetAllItems().Select(x =>
                    ApplicationMapItemMessage1.NewBuilder()
                        .SetSynapseComponentId(x.SynapseComponentId)
                        .SetApplicationKey(x.ApplicationKey)
                        .Build()))
                .Build();
        }

        #endregion
    }
}
