namespace BrariVan.Synapse
{
    using System = global::System;
    using System;
    using System.CodeDom.Compiler;
    using System.Threading;
    using System.Threading.Tasks;

    #region Proxy
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class Host1Proxy : IHost1Proxy
    {
        readonly Synapse.Client.ISynapseClient _synapseClient;
        readonly Synapse.Client.ApplicationInstanceReference _applicationInstanceReference;

        readonly Synapse.Client.IStreamingActionProxy<VoidMessage1, EventMessage1> _proxyGetEventStream1;

        public Host1Proxy(Synapse.Client.ISynapseClient client, Synapse.Client.ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyGetEventStream1 = _synapseClient.CreateStreamingActionProxy<VoidMessage1, EventMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Synapse.GetEventStream.1"));
        }

        public int InstanceId { get { return _applicationInstanceReference.Instance; } }

        public IObservable<EventMessage1> GetEventStream1() { return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(120000)); }
        public IObservable<EventMessage1> GetEventStream1(TimeSpan timeout) { return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, timeout); }
        public IObservable<EventMessage1> GetEventStream1(CancellationToken cancellationToken) { return _proxyGetEventStream1.Invoke(VoidMessage1.Instance, cancellationToken); }
        public Task<bool> CanInvokeGetEventStream1() { return _proxyGetEventStream1.CanInvoke(); }
    }
    #endregion
}
