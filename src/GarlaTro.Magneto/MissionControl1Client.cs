namespace GarlaTro.Magneto {
    using BrariVan;
    using BrariVan.Synapse.Client;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using GarlaTro.Magneto.MissionControl;

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class MissionControl1Client : ClientBase, IMissionControl1Client {
        private readonly ISynapseClient _synapseClient;

        public MissionControl1Client(ISynapseClient client) : base(client) {
            this._synapseClient = client;
        }

        [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static IConcreteClientFactory<IMissionControl1Client, IMissionControl1ActionHost> Factory {
            get {
                return new ConcreteFactory<IMissionControl1Client, IMissionControl1ActionHost>(new ApplicationReference("GarlaTro.Magneto.MissionControl.1"), (ISynapseClient c) => new MissionControl1Client(c));
            }
        }
    }
}
