/*
 * Builds a plain-text connectivity report and saves it as a timestamped file in the toolbar log
 * folder. Callers that already hold checked top groups use GenerateReport or GenerateReportFile.
 * The async paths first fetch a diagnostics configuration, either the full one or one for given
 * app keys. They turn each configured item into a top group through the factory and check all
 * groups at once with the current proxy settings. Only then do they build the text and write it.
 * BuildReport reads only each address's last completed check result, so it shows outcomes only
 * when it runs after the checks finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Proxy;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    /// <summary>
    /// Writes the connectivity report: the proxy in use, then each top group, its groups and the
    /// result of the last check of each address. Report files go to the toolbar log folder, so
    /// log shipping takes them along.
    /// </summary>
    [ManualRegistration]
    internal sealed class ClientDiagnosticsReportGenerator : IClientDiagnosticsReportGenerator
    {
        private static readonly ILog Log = LogManager.GetLogger<ClientDiagnosticsReportGenerator>();

        private readonly IClientDiagnosticsConfigServiceClient _configServiceClient;
        private readonly IConnectivityTopGroupFactory _topGroupFactory;
        private readonly IProxySettingsProvider _proxySettingsProvider;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;

        public ClientDiagnosticsReportGenerator(
            IClientDiagnosticsConfigServiceClient configServiceClient,
            IConnectivityTopGroupFactory topGroupFactory,
            IProxySettingsProvider proxySettingsProvider,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IFileSystem fileSystem)
        {
            _configServiceClient = configServiceClient;
            _topGroupFactory = topGroupFactory;
            _proxySettingsProvider = proxySettingsProvider;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
        }

        public string GenerateReport(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems)
        {
            // Passing false keeps hidden top groups and hidden groups in the text.
            return BuildReport(proxySettings, connectivityDiagnosticItems, false);
        }

        public string GenerateReportFile(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems)
        {
            // Returns the path of the written file, not the report text.
            return WriteReportFile(GenerateReport(proxySettings, connectivityDiagnosticItems));
        }

        public async Task<ReportInfo> GenerateFullReportFileAsync(bool filterHiddenGroups, CancellationToken cancellationToken = default)
        {
            var config = await _configServiceClient.GetFullClientDiagnosticsConfig(cancellationToken);
            return await CheckAndWriteReport(config, filterHiddenGroups, cancellationToken);
        }

        public async Task GenerateReportFileAsync(string[] appKeys)
        {
            // Only the configuration for the given app keys is checked. Hidden groups are kept,
            // the check cannot be cancelled and the returned ReportInfo is dropped.
            var config = await _configServiceClient.GetClientDiagnosticsConfig(appKeys);
            await CheckAndWriteReport(config, false, CancellationToken.None);
        }

        private async Task<ReportInfo> CheckAndWriteReport(IClientDiagnosticsConfigDto config, bool filterHiddenGroups, CancellationToken cancellationToken)
        {
            // Read once, so the checks and the report's Proxy line use the same settings.
            var proxySettings = _proxySettingsProvider.ProxySettings;
            // ToArray keeps the group instances that get checked for BuildReport. A lazy sequence
            // enumerated again would call the factory again and lose the results.
            var topGroups = config.ConnectivityDiagnosticItems
                .Select(_topGroupFactory.Create)
                .Where(group => !filterHiddenGroups || !group.Hidden)
                .ToArray();
            // All top groups are checked concurrently. If any check throws, the await rethrows and
            // no file is written.
            await Task.WhenAll(topGroups.Select(group => group.CheckConnectivity(proxySettings, cancellationToken)));

            // Top groups were filtered above; passing the flag again also drops hidden groups
            // inside them.
            var text = BuildReport(proxySettings, topGroups, filterHiddenGroups);
            return new ReportInfo(WriteReportFile(text), text);
        }

        private static string BuildReport(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> topGroups, bool filterHiddenGroups)
        {
            var report = new StringBuilder();
            report.AppendLine("Connectivity report");
            report.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            report.AppendLine($"Proxy: {proxySettings}");

            // Filters again for callers of GenerateReport; with false, every group is listed.
            foreach (var topGroup in topGroups.Where(group => !filterHiddenGroups || !group.Hidden))
            {
                report.AppendLine();
                report.AppendLine(topGroup.Title);
                foreach (var group in topGroup.ConnectivityGroups.Where(group => !filterHiddenGroups || !group.Hidden))
                {
                    report.AppendLine("  " + group.Title);
                    foreach (var address in group.ConnectivityItems)
                    {
                        // The Url wins when set; otherwise a host with port prints as Host:Port
                        // and a host without one prints alone.
                        var target = address.Url ?? (address.Port.HasValue ? $"{address.Host}:{address.Port}" : address.Host);
                        var result = address.LastCompletedCheckResult;
                        // No result yet gives "Not checked". Otherwise the result name is printed,
                        // followed by " - " and the user message when one exists. The line reads
                        // as "    Title (target): outcome" under a group indented by two spaces.
                        var outcome = result == null
                            ? "Not checked"
                            : string.IsNullOrEmpty(result.UserMessage) ? result.Result.ToString() : $"{result.Result} - {result.UserMessage}";
                        report.AppendLine($"    {address.Title} ({target}): {outcome}");
                    }
                }
            }

            return report.ToString();
        }

        private string WriteReportFile(string text)
        {
            var folder = _toolbarDirectoriesProvider.ToolbarLogDirectory;
            // Creates the log folder on first use so the write below has a place to go.
            if (!_fileSystem.DirectoryExists(folder))
                _fileSystem.CreateDirectory(folder);

            // The file name carries the local time to the second, in yyyyMMdd_HHmmss form.
            var path = Path.Combine(folder, $"ConnectivityReport_{DateTime.Now:yyyyMMdd_HHmmss}.txt");
            _fileSystem.WriteAllText(path, text);
            Log.Info($"Connectivity report written to '{path}'");
            return path;
        }
    }
}
