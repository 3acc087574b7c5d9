using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Saml.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class SamlMessage1
    {
        private SamlMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Value", 0)]
        public string Value { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _value;

            public Builder()
            {
            }

            public SamlMessage1 Build()
            {
                return new SamlMessage1
                {
                    Value = _value,
                };
            }

            public Builder SetValue(string value)
            {
                _value = value;
                return this;
            }
        }
    }
}
