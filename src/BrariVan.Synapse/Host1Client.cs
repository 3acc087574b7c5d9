using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Synapse.Client;

namespace BrariVan.Synapse
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class Host1Client : ClientBase, IHost1Client
	{
		public Host1Client(ISynapseClient client) : base(client)
		{
			_synapseClient = client;

			Toolbar1 = new Toolbar1Proxy(
				_synapseClient, new ApplicationInstanceReference(_toolbar1ProxyReference, 0));
			SynapseBridge1 = new BrariVan.Toolbar.Plexus.SynapseBridge1Proxy(
				_synapseClient, new ApplicationInstanceReference(_synapseBridge1ProxyReference, 0));
		}

		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
		public static IConcreteClientFactory<IHost1Client, IHost1ActionHost> Factory
		{
			get
			{
				return new ConcreteFactory<IHost1Client, IHost1ActionHost>(
					new ApplicationReference("BrariVan.Synapse.Host.1"),
					c => new Host1Client(c));
			}
		}

		public IToolbar1Proxy Toolbar1 { get; private set; }
		public BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy SynapseBridge1 { get; private set; }

		readonly ApplicationReference _toolbar1ProxyReference = new ApplicationReference("BrariVan.Toolbar.1");
		readonly ApplicationReference _synapseBridge1ProxyReference = new ApplicationReference("BrariVan.Toolbar.Plexus.SynapseBridge.1");

		public Task<IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances()
		{
			return DiscoverOnlineInstances<IToolbar1Proxy>(_toolbar1ProxyReference,
				x => new Toolbar1Proxy(_synapseClient, x));
		}

		public Task<BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy[]> DiscoverOnlineSynapseBridge1Instances()
		{
			return DiscoverOnlineInstances<BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy>(_synapseBridge1ProxyReference,
				x => new BrariVan.Toolbar.Plexus.SynapseBridge1Proxy(_synapseClient, x));
		}

		public IToolbar1Proxy CreateToolbar1Proxy(int instanceId)
		{
			return new Toolbar1Proxy(_synapseClient, 
				new ApplicationInstanceReference(
					new ApplicationReference("BrariVan.Toolbar.1"), instanceId));
		}

		public BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy CreateSynapseBridge1Proxy(int instanceId)
		{
			return new BrariVan.Toolbar.Plexus.SynapseBridge1Proxy(_synapseClient, 
				new ApplicationInstanceReference(
					new ApplicationReference("BrariVan.Toolbar.Plexus.SynapseBridge.1"), instanceId));
		}

		readonly ISynapseClient _synapseClient;
	}
}
