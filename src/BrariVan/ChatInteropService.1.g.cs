namespace BrariVan
{
    using System;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using BrariVan.Synapse.Client;


    /// <summary>Interface representing a proxy class for the 'Chat Support Service' service.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class ChatInteropService1Proxy : IChatInteropService1Proxy
    {	
        private readonly Synapse.Client.ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;

        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyStartAndConnectNirvana1;
        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyStartDisconnected1;
        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyShowChatWindow1;
        private readonly IActionProxy<ChatInteropService.UserNameMessage1, VoidMessage1> _proxySetUsername1;
        private readonly IActionProxy<VoidMessage1, VoidMessage1> _proxyPrepareToShutdown1;

		public int InstanceId => _applicationInstanceReference.Instance;

        public ChatInteropService1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyStartAndConnectNirvana1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.ChatInteropService.StartAndConnectNirvana.1"));
            _proxyStartDisconnected1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.ChatInteropService.StartDisconnected.1"));
            _proxyShowChatWindow1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.ChatInteropService.ShowChatWindow.1"));
            _proxySetUsername1 = _synapseClient.CreateActionProxy<ChatInteropService.UserNameMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.ChatInteropService.SetUsername.1"));
            _proxyPrepareToShutdown1 = _synapseClient.CreateActionProxy<VoidMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.PrepareToShutdown.1"));
        }

        public Task<VoidMessage1> StartAndConnectNirvana1()
        {
            return _proxyStartAndConnectNirvana1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> StartAndConnectNirvana1(TimeSpan timeout)
        {
            return _proxyStartAndConnectNirvana1.Invoke(VoidMessage1.Instance, timeout);
        }

        public Task<VoidMessage1> StartAndConnectNirvana1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyStartAndConnectNirvana1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeStartAndConnectNirvana1()
        {
            return _proxyStartAndConnectNirvana1.CanInvoke();
        }

        public Task<VoidMessage1> StartDisconnected1()
        {
            return _proxyStartDisconnected1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> StartDisconnected1(TimeSpan timeout)
        {
            return _proxyStartDisconnected1.Invoke(VoidMessage1.Instance, timeout);
        }

        public Task<VoidMessage1> StartDisconnected1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyStartDisconnected1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeStartDisconnected1()
        {
            return _proxyStartDisconnected1.CanInvoke();
        }

        public Task<VoidMessage1> ShowChatWindow1()
        {
            return _proxyShowChatWindow1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> ShowChatWindow1(TimeSpan timeout)
        {
            return _proxyShowChatWindow1.Invoke(VoidMessage1.Instance, timeout);
        }

        public Task<VoidMessage1> ShowChatWindow1(System.Threading.CancellationToken cancellationToken)
        {
            return _proxyShowChatWindow1.Invoke(VoidMessage1.Instance, cancellationToken);
        }

        public Task<bool> CanInvokeShowChatWindow1()
        {
            return _proxyShowChatWindow1.CanInvoke();
        }

        public Task<VoidMessage1> SetUsername1(ChatInteropService.UserNameMessage1 message)
        {
            return _proxySetUsername1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> SetUsername1(ChatInteropService.UserNameMessage1 message, TimeSpan timeout)
        {
            return _proxySetUsername1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> SetUsername1(ChatInteropService.UserNameMessage1 message, System.Threading.CancellationToken cancellationToken)
        {
            return _proxySetUsername1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeSetUsername1()
        {
            return _proxySetUsername1.CanInvoke();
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
