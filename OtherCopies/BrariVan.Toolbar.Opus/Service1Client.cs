/*
 * Service1Client hands its ISynapseClient to ClientBase, and the static Factory builds a
 * ConcreteFactory tied to the Service.1 application reference, whose callback wraps each client it
 * is given in a new Service1Client.
 */
using System;
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	public class Service1Client : ClientBase, IService1Client
	{
		private readonly ISynapseClient _synapseClient;
		public Service1Client(ISynapseClient client) : base(client)
		{
			_synapseClient = client;
		}

		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
		public static global::BrariVan.Synapse.Client.IConcreteClientFactory<IService1Client, IService1ActionHost> Factory
		{
			// Every read of the property creates a new factory object rather than reusing one.
			get { return new ConcreteFactory<IService1Client, IService1ActionHost>(new global::BrariVan.Synapse.Client.ApplicationReference("BrariVan.Toolbar.Opus.Service.1"), c => new Service1Client(c)); }
		}

	}
}
