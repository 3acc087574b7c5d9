namespace GarlaTro.Magneto.MissionControl {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;

    [MessageAttribute("GarlaTro.Magneto.MissionControl.Boolean.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class BooleanMessage1 {
        private BooleanMessage1() {
        }

        [MessageField("Value", 0)]
        public bool Value { get; private set; }

        public static Builder NewBuilder() {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
        public class Builder {
            private bool _value;

            public Builder() {
            }

            public BooleanMessage1 Build() {
                return new BooleanMessage1() {
                    Value = this._value
                };
            }

            public Builder SetValue(bool value) {
                this._value = value;
                return this;
            }
        }
    }
}
