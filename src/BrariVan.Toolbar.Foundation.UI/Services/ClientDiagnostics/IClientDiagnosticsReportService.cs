using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics
{
    /// <summary>
    /// Builds, shows, copies and sends the connectivity diagnostics report.
    /// </summary>
    public interface IClientDiagnosticsReportService
    {
        /// <summary>
        /// Shows the client diagnostics report which holds the data showing proxy (WPAD)
        /// results along with connectivity test results.
        /// </summary>
        void ShowReport(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems);

        /// <summary>
        /// Enables showing of the already generated html report file in the default browser.
        /// </summary>
        /// <param name="filePath"></param>
        void ShowReport(string filePath);

        /// <summary>
        /// Makes a text out of the report and copies it to clipboard.
        /// </summary>
        /// <param name="proxySettings"></param>
        /// <param name="connectivityTopGroups"></param>
        /// <returns></returns>
        Task CopyForEmail(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityTopGroups);

        /// <summary>
        /// Generates the diagnostics report file and sends it.
        /// </summary>
        /// <param name="proxySettings"></param>
        /// <param name="connectivityTopGroups"></param>
        /// <returns></returns>
        Task GenerateAndSendReportFile(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityTopGroups);
    }
}
