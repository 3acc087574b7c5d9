using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Synapse
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [Message("BrariVan.Synapse.AppDisconnectedEvent.1")]
    public class AppDisconnectedEventMessage1
    {
        private AppDisconnectedEventMessage1() { } //Use NewBuilder() call to build command 
        [MessageField("Connection", 0)]
        public AppConnectionDescriptorMessage1 Connection { get; private set; }

        public static Builder NewBuilder() { return new Builder(); }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private AppConnectionDescriptorMessage1 _connection;

            public Builder() { }

            public AppDisconnectedEventMessage1 Build()
            {
                return new AppDisconnectedEventMessage1
                {
                    Connection = _connection,
                };
            }

            public Builder SetConnection(AppConnectionDescriptorMessage1 value)
            {
                      _connection = value;
                      return this;
            }
        }
    }
}
