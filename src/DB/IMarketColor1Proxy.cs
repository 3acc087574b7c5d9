namespace DB
{
    using System = global::System;
    using System;
    using System.CodeDom.Compiler;
    using System.Threading;
    using System.Threading.Tasks;

    #region Interface
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IMarketColor1Proxy
    {
        int InstanceId { get; }

        Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message);
        Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message, TimeSpan timeout);
        Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message, CancellationToken cancellationToken);
        Task<bool> CanInvokeOpenMarketActivity1();

        Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message);
        Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message, TimeSpan timeout);
        Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message, CancellationToken cancellationToken);
        Task<bool> CanInvokeOpenTcaReport1();
    }
    #endregion
}
