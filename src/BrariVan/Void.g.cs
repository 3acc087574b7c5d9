using System;
using System.CodeDom.Compiler;

namespace BrariVan
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Void.1")]
    public class VoidMessage1
    {
        private VoidMessage1()
        {
        }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public static readonly VoidMessage1 Instance = new VoidMessage1();

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            public Builder()
            {
            }

            public VoidMessage1 Build()
            {
                var c = new VoidMessage1();
                return c;
            }
        }
    }
}
