using System;
using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	internal class Service1Client : ClientBase, IService1Client, ISynapseClient, IDisposable
	{
		private readonly ISynapseClient _synapseClient;
		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
		public static IConcreteClientFactory<IService1Client, IService1ActionHost> Factory
		{
			get
			{
				return new ClientBase.ConcreteFactory<IService1Client, IService1ActionHost>(new ApplicationReference("BrariVan.Toolbar.Opus.Service.1"), (ISynapseClient c) => new Service1Client(c));
			}
		}
		public Service1Client(ISynapseClient client) : base(client)
		{
			this._synapseClient = client;
		}
	}
}
