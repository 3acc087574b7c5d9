using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Synapse
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [Message("BrariVan.Synapse.Event.1")]
    public class EventMessage1
    {
        private EventMessage1() { } //Use NewBuilder() call to build command 
        [MessageField("Type", 0)]
        public EventType1 Type { get; private set; }
        [MessageField("AppConnected", 1)]
        public AppConnectedEventMessage1 AppConnected { get; private set; }
        [MessageField("AppDisconnected", 2)]
        public AppDisconnectedEventMessage1 AppDisconnected { get; private set; }

        public static Builder NewBuilder() { return new Builder(); }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private EventType1 _type;
            private AppConnectedEventMessage1 _appConnected;
            private AppDisconnectedEventMessage1 _appDisconnected;

            public Builder() { }

            public EventMessage1 Build()
            {
                return new EventMessage1
                {
                    Type = _type,
                   AppConnected = _appConnected,
                   AppDisconnected = _appDisconnected,
                };
            }

            public Builder SetType(EventType1 value)
            {
                      _type = value;
                      return this;
            }


            public Builder SetAppConnected(AppConnectedEventMessage1 value)
            {
                      _appConnected = value;
                      return this;
            }

            public Builder SetAppDisconnected(AppDisconnectedEventMessage1 value)
            {
                      _appDisconnected = value;
                      return this;
            }
        }
    }
}
