/*
 * Builds connectivity diagnostic reports from proxy settings and top groups, either as text or as
 * a file path. The async variants produce a full report, optionally skipping hidden groups, or a
 * report for given app keys.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public interface IClientDiagnosticsReportGenerator
    {
        string GenerateReport(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems);
        string GenerateReportFile(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems);
        Task<ReportInfo> GenerateFullReportFileAsync(bool filterHiddenGroups, CancellationToken cancellationToken = default);
        Task GenerateReportFileAsync(string[] appKeys);
    }
}
