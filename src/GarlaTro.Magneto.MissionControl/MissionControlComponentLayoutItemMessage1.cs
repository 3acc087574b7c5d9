namespace GarlaTro.Magneto.MissionControl {
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;

    [MessageAttribute("GarlaTro.Magneto.MissionControl.MissionControlComponentLayoutItem.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public class MissionControlComponentLayoutItemMessage1 {
        private MissionControlComponentLayoutItemMessage1() {
        }

        [MessageField("ApplicationId", 0)]
        public string ApplicationId { get; private set; }
        [MessageField("ApplicationInstanceId", 1)]
        public string ApplicationInstanceId { get; private set; }
        [MessageField("EntryPointId", 2)]
        public string EntryPointId { get; private set; }
        [MessageField("EntryPointLaunchId", 3)]
        public string EntryPointLaunchId { get; private set; }
        [MessageField("AmbassadorComponent", 4)]
        public string AmbassadorComponent { get; private set; }
        [MessageField("IsInProcAmbassadorComponent", 5)]
        public bool IsInProcAmbassadorComponent { get; private set; }

        public static Builder NewBuilder() {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
        public class Builder {
            private string _applicationId;
            private string _applicationInstanceId;
            private string _entryPointId;
            private string _entryPointLaunchId;
            private string _ambassadorComponent;
            private bool _isInProcAmbassadorComponent;

            public Builder() {
            }

            public MissionControlComponentLayoutItemMessage1 Build() {
                return new MissionControlComponentLayoutItemMessage1() {
                    ApplicationId = this._applicationId,
                    ApplicationInstanceId = this._applicationInstanceId,
                    EntryPointId = this._entryPointId,
                    EntryPointLaunchId = this._entryPointLaunchId,
                    AmbassadorComponent = this._ambassadorComponent,
                    IsInProcAmbassadorComponent = this._isInProcAmbassadorComponent
                };
            }

            public Builder SetApplicationId(string value) {
                this._applicationId = value;
                return this;
            }
            public Builder SetApplicationInstanceId(string value) {
                this._applicationInstanceId = value;
                return this;
            }
            public Builder SetEntryPointId(string value) {
                this._entryPointId = value;
                return this;
            }
            public Builder SetEntryPointLaunchId(string value) {
                this._entryPointLaunchId = value;
                return this;
            }
            public Builder SetAmbassadorComponent(string value) {
                this._ambassadorComponent = value;
                return this;
            }
            public Builder SetIsInProcAmbassadorComponent(bool value) {
                this._isInProcAmbassadorComponent = value;
                return this;
            }
        }
    }

}
