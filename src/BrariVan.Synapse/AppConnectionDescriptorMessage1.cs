using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Synapse
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [Message("BrariVan.Synapse.AppConnectionDescriptor.1")]
    public class AppConnectionDescriptorMessage1
    {
        private AppConnectionDescriptorMessage1() { } //Use NewBuilder() call to build command 
        [MessageField("ApplicationId", 0)]
        public string ApplicationId { get; private set; }
        [MessageField("ApplicationInstanceId", 1)]
        public string ApplicationInstanceId { get; private set; }
        [MessageField("ConnectionId", 2)]
        public int ConnectionId { get; private set; }
        [MessageField("BrokerId", 3)]
        public string BrokerId { get; private set; }

        public static Builder NewBuilder() { return new Builder(); }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _applicationId;
            private string _applicationInstanceId;
            private int _connectionId;
            private string _brokerId;

            public Builder() { }

            public AppConnectionDescriptorMessage1 Build()
            {
                return new AppConnectionDescriptorMessage1
                {
                    ApplicationId = _applicationId,
                   ApplicationInstanceId = _applicationInstanceId,
                   ConnectionId = _connectionId,
                   BrokerId = _brokerId,
                };
            }

            public Builder SetApplicationId(string value)
            {
                      _applicationId = value;
                      return this;
            }


            public Builder SetApplicationInstanceId(string value)
            {
                      _applicationInstanceId = value;
                      return this;
            }


            public Builder SetConnectionId(int value)
            {
                      _connectionId = value;
                      return this;
            }


            public Builder SetBrokerId(string value)
            {
                      _brokerId = value;
                      return this;
            }
        }
    }
}
