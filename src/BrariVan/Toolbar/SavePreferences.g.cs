using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.LoadPreferencesRequest.1")]
    public class LoadPreferencesRequestMessage1
    {
        private LoadPreferencesRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
        public string Key { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _key;

            public Builder()
            {
            }

            public LoadPreferencesRequestMessage1 Build()
            {
                return new LoadPreferencesRequestMessage1
                {
                    Key = _key,
                };
            }

            public Builder SetKey(string value)
            {
                _key = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.LoadPreferencesResponse.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class LoadPreferencesResponseMessage1
    {
        private LoadPreferencesResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Data", 0)]
        public string Data { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _data;

            public Builder()
            {
                _data = "";
            }

            public LoadPreferencesResponseMessage1 Build()
            {
                return new LoadPreferencesResponseMessage1
                {
                    Data = _data,
                };
            }

            public Builder SetData(string value)
            {
                _data = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.SavePreferencesRequest.1")]
    public class SavePreferencesRequestMessage1
    {
        private SavePreferencesRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
        public string Key { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Data", 1)]
        public string Data { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _key;
            private string _data;

            public Builder()
            {
                _data = "";
            }

            public SavePreferencesRequestMessage1 Build()
            {
                return new SavePreferencesRequestMessage1
                {
                    Key = _key,
                    Data = _data,
                };
            }

            public Builder SetKey(string value)
            {
                _key = value;
                return this;
            }

            public Builder SetData(string value)
            {
                _data = value;
                return this;
            }
        }
    }
}
