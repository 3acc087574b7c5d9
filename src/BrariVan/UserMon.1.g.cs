namespace BrariVan
{
    using System;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using BrariVan.Synapse.Client;


    /// <summary>Interface representing a proxy class for the 'UserMon' application.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class UserMon1Proxy : IUserMon1Proxy
    {	
        private readonly Synapse.Client.ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;

        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyPrepareToShutdown1;

		public int InstanceId => _applicationInstanceReference.Instance;

        public UserMon1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyPrepareToShutdown1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.PrepareToShutdown.1"));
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

    }

}
