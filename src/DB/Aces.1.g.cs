namespace DB
{
    using System;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using BrariVan.Synapse.Client;


    /// <summary>Interface representing a proxy class for the 'Aces' service.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class Aces1Proxy : IAces1Proxy
    {	
        private readonly BrariVan.Synapse.Client.ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;

        private readonly IActionProxy<BrariVan.VoidMessage1, BrariVan.VoidMessage1> _proxyPrepareToShutdown1;

		public int InstanceId => _applicationInstanceReference.Instance;

        public Aces1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyPrepareToShutdown1 = _synapseClient.CreateActionProxy<BrariVan.VoidMessage1, BrariVan.VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.PrepareToShutdown.1"));
        }

        public Task<BrariVan.VoidMessage1> PrepareToShutdown1()
        {
            return _proxyPrepareToShutdown1.Invoke(BrariVan.VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<BrariVan.VoidMessage1> PrepareToShutdown1(TimeSpan timeout)
        {
            return _proxyPrepareToShutdown1.Invoke(BrariVan.VoidMessage1.Instance, timeout);
        }

        public Task<BrariVan.VoidMessage1> PrepareToShutdown1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyPrepareToShutdown1.Invoke(BrariVan.VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokePrepareToShutdown1()
        {
            return _proxyPrepareToShutdown1.CanInvoke();
        }

    }

}
