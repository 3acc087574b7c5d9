namespace GarlaTro.Magneto.MissionControl {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;

    [MessageAttribute("GarlaTro.Magneto.MissionControl.MissionControlComponentLayoutItemCollectiion.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class MissionControlComponentLayoutItemCollectiionMessage1 {
        private MissionControlComponentLayoutItemCollectiionMessage1() {
        }

        [MessageField("Items", 0)]
        public IEnumerable<MissionControlComponentLayoutItemMessage1> Items { get; private set; }

        public static Builder NewBuilder() {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
        public class Builder {
            private IEnumerable<MissionControlComponentLayoutItemMessage1> _items;

            public Builder() {
                this._items = new MissionControlComponentLayoutItemMessage1[0];
            }

            public MissionControlComponentLayoutItemCollectiionMessage1 Build() {
                return new MissionControlComponentLayoutItemCollectiionMessage1() {
                    Items = this._items
                };
            }

            public Builder SetItems(IEnumerable<MissionControlComponentLayoutItemMessage1> value) {
                this._items = value;
                return this;
            }
        }
    }
}
