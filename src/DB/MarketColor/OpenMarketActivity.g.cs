using System.CodeDom.Compiler;

namespace DB.MarketColor
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("DB.MarketColor.OpenMarketActivityRequest.1")]
    public class OpenMarketActivityRequestMessage1
    {
        private OpenMarketActivityRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("CcyPair", 0)]
        public string CcyPair { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Amount", 1)]
        public double Amount { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("tz", 2)]
        public string tz { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("bringToFront", 3)]
        public bool bringToFront { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("HostAreaId", 4)]
        public string HostAreaId { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _ccyPair;
            private double _amount;
            private string _tz;
            private bool _bringToFront;
            private string _hostAreaId;

            public Builder()
            {
                _ccyPair = "";
                _amount = 0;
                _tz = "";
                _bringToFront = true;
                _hostAreaId = "";
            }

            public OpenMarketActivityRequestMessage1 Build()
            {
                return new OpenMarketActivityRequestMessage1
                {
                    CcyPair = _ccyPair,
                    Amount = _amount,
                    tz = _tz,
                    bringToFront = _bringToFront,
                    HostAreaId = _hostAreaId,
                };
            }

            public Builder SetCcyPair(string value)
            {
                _ccyPair = value;
                return this;
            }

            public Builder SetAmount(double value)
            {
                _amount = value;
                return this;
            }

            public Builder Settz(string value)
            {
                _tz = value;
                return this;
            }

            public Builder SetbringToFront(bool value)
            {
                _bringToFront = value;
                return this;
            }

            public Builder SetHostAreaId(string value)
            {
                _hostAreaId = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("DB.MarketColor.OpenMarketActivityResponse.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class OpenMarketActivityResponseMessage1
    {
        private OpenMarketActivityResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("HasError", 0)]
        public bool HasError { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Error", 1)]
        public string Error { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private bool _hasError;
            private string _error;

            public Builder()
            {
            }

            public OpenMarketActivityResponseMessage1 Build()
            {
                return new OpenMarketActivityResponseMessage1
                {
                    HasError = _hasError,
                    Error = _error,
                };
            }

            public Builder SetHasError(bool value)
            {
                _hasError = value;
                return this;
            }

            public Builder SetError(string value)
            {
                _error = value;
                return this;
            }
        }
    }

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [BrariVan.Synapse.Client.MessageAttribute("DB.MarketColor.OpenTcaReportRequest.1")]
    public class OpenTcaReportRequestMessage1
    {
        private OpenTcaReportRequestMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("ComplianceOrderId", 0)]
        public string ComplianceOrderId { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private string _complianceOrderId;

            public Builder()
            {
                _complianceOrderId = "";
            }

            public OpenTcaReportRequestMessage1 Build()
            {
                return new OpenTcaReportRequestMessage1
                {
                    ComplianceOrderId = _complianceOrderId,
                };
            }

            public Builder SetComplianceOrderId(string value)
            {
                _complianceOrderId = value;
                return this;
            }
        }
    }

    [BrariVan.Synapse.Client.MessageAttribute("DB.MarketColor.OpenTcaReportResponse.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class OpenTcaReportResponseMessage1
    {
        private OpenTcaReportResponseMessage1()
        {
        }

        [BrariVan.Synapse.Client.MessageFieldAttribute("HasError", 0)]
        public bool HasError { get; private set; }

        [BrariVan.Synapse.Client.MessageFieldAttribute("Error", 1)]
        public string Error { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
        public class Builder
        {
            private bool _hasError;
            private string _error;

            public Builder()
            {
            }

            public OpenTcaReportResponseMessage1 Build()
            {
                return new OpenTcaReportResponseMessage1
                {
                    HasError = _hasError,
                    Error = _error,
                };
            }

            public Builder SetHasError(bool value)
            {
                _hasError = value;
                return this;
            }

            public Builder SetError(string value)
            {
                _error = value;
                return this;
            }
        }
    }
}
