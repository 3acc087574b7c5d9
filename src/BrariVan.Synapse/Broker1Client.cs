namespace BrariVan.Synapse
{
    using System;
    using System.CodeDom.Compiler;
    using Client;

    /// <summary>
    /// Client class used to start service using application reference <c>BrariVan.Synapse.Broker.1</c>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    internal class Broker1Client : ClientBase, IBroker1Client
    {
        private readonly ISynapseClient _synapseClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="Broker1Client"/> class.
        /// </summary>
        /// <param name="client">The synapse client that is needed to communicate with a host</param>
        public Broker1Client(ISynapseClient client)
            : base(client)
        {
            this._synapseClient = client;
        }

        /// <summary>
        /// Gets the factory for service version 1.
        /// </summary>
        /// <value>
        /// The factory.
        /// </value>
        [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static IConcreteClientFactory<IBroker1Client, IBroker1ActionHost> Factory
        {
            get
            {
                return
                    new ConcreteFactory<IBroker1Client, IBroker1ActionHost>(
                        new ApplicationReference("BrariVan.Synapse.Broker.1"),
                        client => new Broker1Client(client));
            }
        }
    }
}
