using BrariVan.Toolbar;
using System;
using System.Threading.Tasks;
using System.Threading;
using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace DB
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class MarketColor1Proxy : IMarketColor1Proxy
    {
        private readonly ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;
    
        private readonly IActionProxy<MarketColor.OpenMarketActivityRequestMessage1, MarketColor.OpenMarketActivityResponseMessage1> _proxyOpenMarketActivity1;
        private readonly IActionProxy<MarketColor.OpenTcaReportRequestMessage1, MarketColor.OpenTcaReportResponseMessage1> _proxyOpenTcaReport1;
    
        public int InstanceId
        {
            get { return _applicationInstanceReference.Instance; }
        }
    
        public MarketColor1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;
            _proxyOpenMarketActivity1 = _synapseClient.CreateActionProxy<MarketColor.OpenMarketActivityRequestMessage1, MarketColor.OpenMarketActivityResponseMessage1>(_applicationInstanceReference, new ActionReference("DB.MarketColor.OpenMarketActivity.1"));
            _proxyOpenTcaReport1 = _synapseClient.CreateActionProxy<MarketColor.OpenTcaReportRequestMessage1, MarketColor.OpenTcaReportResponseMessage1>(_applicationInstanceReference, new ActionReference("DB.MarketColor.OpenTcaReport.1"));
        }
    
        public Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message)
        {
            return _proxyOpenMarketActivity1.Invoke(message, TimeSpan.FromMilliseconds(150000));
        }
    
        public Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyOpenMarketActivity1.Invoke(message, timeout);
        }
    
        public Task<MarketColor.OpenMarketActivityResponseMessage1> OpenMarketActivity1(MarketColor.OpenMarketActivityRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyOpenMarketActivity1.Invoke(message, cancellationToken);
        }
        public Task<bool> CanInvokeOpenMarketActivity1()
        {
            return _proxyOpenMarketActivity1.CanInvoke();
        }
    
        public Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message)
        {
            return _proxyOpenTcaReport1.Invoke(message, TimeSpan.FromMilliseconds(150000));
        }
    
        public Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyOpenTcaReport1.Invoke(message, timeout);
        }
    
        public Task<MarketColor.OpenTcaReportResponseMessage1> OpenTcaReport1(MarketColor.OpenTcaReportRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyOpenTcaReport1.Invoke(message, cancellationToken);
        }
        public Task<bool> CanInvokeOpenTcaReport1()
        {
            return _proxyOpenTcaReport1.CanInvoke();
        }
    }
}
