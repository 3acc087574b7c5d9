namespace BrariVan {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;

    [MessageAttribute("BrariVan.Void.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class VoidMessage1 {
        private VoidMessage1() {
        }

        public static Builder NewBuilder() {
            return new Builder();
        }

        public static readonly VoidMessage1 Instance = new VoidMessage1();

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
        public class Builder {
            public Builder() {
            }

            public VoidMessage1 Build() {
                var message = new VoidMessage1();
                return message;
            }

        }
    }
}
