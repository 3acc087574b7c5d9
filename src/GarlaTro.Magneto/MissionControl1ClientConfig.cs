namespace GarlaTro.Magneto {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public sealed class MissionControl1ClientConfig : ClientConfig<IMissionControl1Client, MissionControl1ClientConfig> {
        public MissionControl1ClientConfig(IMissionControl1ActionHost actionHost) : base(actionHost) {
        }

        internal MissionControl1ClientConfig(ClientOptions clientOptions) : base(clientOptions) {
        }
    }
}
