namespace GarlaTro.Magneto.MissionControl {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;

    [MessageAttribute("GarlaTro.Magneto.MissionControl.UiKey.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class UiKeyMessage1 {
        private UiKeyMessage1() {
        }

        [MessageField("Value", 0)]
        public string Value { get; private set; }

        public static Builder NewBuilder() {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
        public class Builder {
            private string _value;

            public Builder() {
            }

            public UiKeyMessage1 Build() {
                return new UiKeyMessage1() {
                    Value = this._value
                };
            }

            public Builder SetValue(string value) {
                this._value = value;
                return this;
            }
        }
    }
}
