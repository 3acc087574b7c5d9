using BrariVan.Synapse.Client;
using System;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using BrariVan.Synapse;
using DB;

namespace BrariVan.Toolbar.Plexus
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public sealed class SynapseBridge1ClientConfig: ClientConfig<ISynapseBridge1Client, SynapseBridge1ClientConfig>
    {
        public SynapseBridge1ClientConfig(ISynapseBridge1ActionHost actionHost)
            :base(actionHost)
        {
        }
    
        internal SynapseBridge1ClientConfig(ClientOptions clientOptions):base(clientOptions)
        {
        }
    }
    
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class SynapseBridge1Client : ClientBase, ISynapseBridge1Client
    {
        private readonly ISynapseClient _synapseClient;
    
        private readonly ApplicationReference _marketColor1ProxyReference = new ApplicationReference("DB.MarketColor.1");
        private readonly ApplicationReference _toolbar1ProxyReference = new ApplicationReference("BrariVan.Toolbar.1");
        private readonly ApplicationReference _host1ProxyReference = new ApplicationReference("BrariVan.Synapse.Host.1");
    
        public SynapseBridge1Client(ISynapseClient client) : base(client)
        {
            _synapseClient = client;
            MarketColor1 = new MarketColor1Proxy(_synapseClient, new ApplicationInstanceReference(_marketColor1ProxyReference, 0));
            Toolbar1 = new Toolbar1Proxy(_synapseClient, new ApplicationInstanceReference(_toolbar1ProxyReference, 0));
            Host1 = new Host1Proxy(_synapseClient, new ApplicationInstanceReference(_host1ProxyReference, 0));
        }
    
        [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static IConcreteClientFactory<ISynapseBridge1Client, ISynapseBridge1ActionHost> Factory
        {
            get { return new ConcreteFactory<ISynapseBridge1Client, ISynapseBridge1ActionHost>(new ApplicationReference("BrariVan.Toolbar.Plexus.SynapseBridge.1"), c=> new SynapseBridge1Client(c)); }
        }
    
        public IMarketColor1Proxy MarketColor1 { get; private set;}
        public IToolbar1Proxy Toolbar1 { get; private set;}
        public IHost1Proxy Host1 { get; private set; }
    
        public Task<IMarketColor1Proxy[]> DiscoverOnlineMarketColor1Instances()
        {
            return DiscoverOnlineInstances(_marketColor1ProxyReference, x => (IMarketColor1Proxy)new MarketColor1Proxy(_synapseClient, x));
        }
        public Task<IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances()
        {
            return DiscoverOnlineInstances(_toolbar1ProxyReference, x => (IToolbar1Proxy)new Toolbar1Proxy(_synapseClient, x));
        }
        public Task<IHost1Proxy[]> DiscoverOnlineHost1Instances()
        {
            return DiscoverOnlineInstances(_host1ProxyReference, x => (IHost1Proxy)new Host1Proxy(_synapseClient, x));
        }
    
        public IMarketColor1Proxy CreateMarketColor1Proxy(int instanceId)
        {
            return new MarketColor1Proxy(_synapseClient, new ApplicationInstanceReference(new ApplicationReference("DB.MarketColor.1"), instanceId));
        }
        public IToolbar1Proxy CreateToolbar1Proxy(int instanceId)
        {
            return new Toolbar1Proxy(_synapseClient, new ApplicationInstanceReference(new ApplicationReference("BrariVan.Toolbar.1"), instanceId));
        }
        public IHost1Proxy CreateHost1Proxy(int instanceId)
        {
            return new Host1Proxy(_synapseClient, new ApplicationInstanceReference(new ApplicationReference("BrariVan.Synapse.Host.1"), instanceId));
        }
    }
}
