namespace BrariVan.Synapse
{
    using System;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using BrariVan.Synapse.Client;


    /// <summary>Interface representing a proxy class for the 'Host' service.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class Host1Proxy : IHost1Proxy
    {	
        private readonly Client.ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;

        private readonly IActionProxy<BlobMessage1, VoidMessage1> _proxyHandleMultiMachineCall1;
        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyPrepareToShutdown1;
        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyFlushEvents1;
        private readonly IStreamingActionProxy<VoidMessage1, ApplicationMapMessage1> _proxyGetApplicationMapStream1;
        private readonly IStreamingActionProxy<VoidMessage1, EventMessage1> _proxyGetEventStream1;

		public int InstanceId => _applicationInstanceReference.Instance;

        public Host1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyHandleMultiMachineCall1 = _synapseClient.CreateActionProxy<BlobMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Synapse.HandleMultiMachineCall.1"));
            _proxyPrepareToShutdown1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.PrepareToShutdown.1"));
            _proxyFlushEvents1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.FlushEvents.1"));
            _proxyGetApplicationMapStream1 = _synapseClient.CreateStreamingActionProxy<VoidMessage1, ApplicationMapMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Synapse.GetApplicationMapStream.1"));
            _proxyGetEventStream1 = _synapseClient.CreateStreamingActionProxy<VoidMessage1, EventMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Synapse.GetEventStream.1"));
        }

        public Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message)
        {
            return _proxyHandleMultiMachineCall1.Invoke(message, TimeSpan.FromMilliseconds(15000));
        }

        public Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, TimeSpan timeout)
        {
            return _proxyHandleMultiMachineCall1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, System.Threading.CancellationToken cancellationToken)
        {
            return _proxyHandleMultiMachineCall1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeHandleMultiMachineCall1()
        {
            return _proxyHandleMultiMachineCall1.CanInvoke();
        }

        public Task<VoidMessage1> PrepareToShutdown1()
        {
            return _proxyPrepareToShutdown1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> PrepareToShutdown1(TimeSpan timeout)
        {
            return _proxyPrepareToShutdown1.Invoke(VoidMessage1.Instance, timeout);
        }

        public Task<VoidMessage1> PrepareToShutdown1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyPrepareToShutdown1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokePrepareToShutdown1()
        {
            return _proxyPrepareToShutdown1.CanInvoke();
        }

        public Task<VoidMessage1> FlushEvents1()
        {
            return _proxyFlushEvents1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> FlushEvents1(TimeSpan timeout)
        {
            return _proxyFlushEvents1.Invoke(VoidMessage1.Instance, timeout);
        }

        public Task<VoidMessage1> FlushEvents1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyFlushEvents1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeFlushEvents1()
        {
            return _proxyFlushEvents1.CanInvoke();
        }

        public IObservable<ApplicationMapMessage1> GetApplicationMapStream1()
        {
            return _proxyGetApplicationMapStream1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(15000));
        }

        public IObservable<ApplicationMapMessage1> GetApplicationMapStream1(TimeSpan timeout)
        {
            return _proxyGetApplicationMapStream1.Invoke(VoidMessage1.Instance, timeout);
        }

        public IObservable<ApplicationMapMessage1> GetApplicationMapStream1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyGetApplicationMapStream1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeGetApplicationMapStream1()
        {
            return _proxyGetApplicationMapStream1.CanInvoke();
        }

        public IObservable<EventMessage1> GetEventStream1()
        {
            return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(120000));
        }

        public IObservable<EventMessage1> GetEventStream1(TimeSpan timeout)
        {
            return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, timeout);
        }

        public IObservable<EventMessage1> GetEventStream1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeGetEventStream1()
        {
            return _proxyGetEventStream1.CanInvoke();
        }

    }

}
