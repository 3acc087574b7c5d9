using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
    [Message("BrariVan.Toolbar.PermissionRequestArgs.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class PermissionRequestArgsMessage1
    {
        private PermissionRequestArgsMessage1() { } //Use NewBuilder() call to build command
        [MessageField("Domain", 0)]
        public string Domain { get; private set;}

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _domain;

            public Builder()
            {
            }

            public PermissionRequestArgsMessage1 Build()
            {
                return new PermissionRequestArgsMessage1
                {
                    Domain = _domain
                };
            }

            public Builder SetDomain(string value)
            {
                _domain = value;
                return this;
            }
        }
    }
}
