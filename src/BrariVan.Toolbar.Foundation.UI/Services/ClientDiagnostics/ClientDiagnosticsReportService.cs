/*
 * Turns proxy settings and connectivity check results into a diagnostics report and delivers it in
 * one of three ways: opening a file, copying text to the clipboard, or writing a file and shipping
 * logs. The generator builds the report, the process launcher opens files, and the user message
 * service tells the user about failures. A failure while opening or copying is logged, published
 * as a feature failure event through an analytics client from the factory, and shown to the user
 * instead of being rethrown. GenerateAndSendReportFile has no such handling, so exceptions from
 * file generation or log shipping reach its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics
{
    class ClientDiagnosticsReportService : IClientDiagnosticsReportService
    {
        private static readonly ILog Log = LogManager.GetLogger<ClientDiagnosticsReportService>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IAppProcessLauncher _appProcessLauncher;
        private readonly IUserMessageService _userMessageService;
        private readonly IClientDiagnosticsReportGenerator _clientDiagnosticsReportGenerator;
        private readonly Func<ILogShippingService> _logShippingServiceFactory;

        /// <summary>
        /// Held as a factory, so an analytics client is requested only when a failure event is
        /// published.
        /// </summary>
        private readonly Func<Toolbar.DataAccess.Analytic.Autopush.IAutopushAnalyticServiceClient> _autopushAnalyticServiceClientFactory;

        public ClientDiagnosticsReportService(IAppProcessLauncher appProcessLauncher, IUserMessageService userMessageService,
                                              IClientDiagnosticsReportGenerator clientDiagnosticsReportGenerator,
                                              Func<ILogShippingService> logShippingServiceFactory, IToolbarContext toolbarContext,
                                              Func<Toolbar.DataAccess.Analytic.Autopush.IAutopushAnalyticServiceClient> autopushAnalyticServiceClientFactory)
        {
            _appProcessLauncher = appProcessLauncher;
            _userMessageService = userMessageService;
            _clientDiagnosticsReportGenerator = clientDiagnosticsReportGenerator;
            _logShippingServiceFactory = logShippingServiceFactory;
            _toolbarContext = toolbarContext;
            _autopushAnalyticServiceClientFactory = autopushAnalyticServiceClientFactory;
        }

        public void ShowReport(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityDiagnosticItems)
        {
            try
            {
                // The generator returns the path of the written report file, and that path is
                // passed to the process launcher.
                var reportFileName = _clientDiagnosticsReportGenerator.GenerateReportFile(proxySettings, connectivityDiagnosticItems);
                _appProcessLauncher.Start(reportFileName);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Cannot show connectivity report", ex);
                _autopushAnalyticServiceClientFactory().EnqueueEventPublish( GenericFeatureEvents.FeatureFailureEvent.Create(GenericFeatureEvents.FeatureCategories.ConnectivitySettings, "Show Report",
                    "Connectivity Report", ex.ToString()));
                // A disk-full exception, such as one raised while writing the report file, gets
                // the insufficient-disk-space message with the action name as its argument. Any
                // other exception gets the generic show-report error.
                var message = ex.IsDiskFull()
                                  ? _userMessageService.GetMessage(
                                      UserMessageType.ErrorInsufficientDiskSpace, "show connectivity report")
                                  : _userMessageService.GetMessage(
                                      UserMessageType.ErrorOnShowConnectivityReport);
                // This method is synchronous, so the message task is not awaited and ShowReport
                // returns without waiting for it to finish.
                _userMessageService.Show(message).IgnoreAwait();
            }
        }

        /// <summary>
        /// Opens a report file that already exists. Failure handling matches the other overload,
        /// including the disk-full check.
        /// </summary>
        public void ShowReport(string filePath)
        {
            try
            {
                _appProcessLauncher.Start(filePath);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Cannot show connectivity report", ex);
                _autopushAnalyticServiceClientFactory().EnqueueEventPublish( GenericFeatureEvents.FeatureFailureEvent.Create(GenericFeatureEvents.FeatureCategories.ConnectivitySettings, "Show Report",
                    "Connectivity Report", ex.ToString())); 
                var message = ex.IsDiskFull()
                                  ? _userMessageService.GetMessage(
                                      UserMessageType.ErrorInsufficientDiskSpace, "show connectivity report")
                                  : _userMessageService.GetMessage(
                                      UserMessageType.ErrorOnShowConnectivityReport);
                _userMessageService.Show(message).IgnoreAwait();
            }
        }

        public async Task CopyForEmail(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityTopGroups)
        {
            var showError = false;
            try
            {
                var reportText = _clientDiagnosticsReportGenerator.GenerateReport(proxySettings, connectivityTopGroups);
                // WPF clipboard access needs an STA thread such as the UI thread, so the call runs
                // through the main-context helper. Awaiting it means a faulted task surfaces in
                // the catch below.
                await TaskHelper.RunInMainContext(() => { Clipboard.SetText(reportText); });
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Cannot copy connectivity report for e-mail", ex);
                _autopushAnalyticServiceClientFactory().EnqueueEventPublish( GenericFeatureEvents.FeatureFailureEvent.Create(GenericFeatureEvents.FeatureCategories.ConnectivitySettings, "Copy For Email",
                    "Connectivity Report", ex.ToString()));
                // The error is only recorded here and shown after the try/catch, so the awaited
                // user message runs outside the exception handler.
                showError = true;
            }
            if (showError)
            {
                await _userMessageService.Show(UserMessageType.ErrorOnCopyConnectivityReportForEmail);
            }
        }

        public async Task GenerateAndSendReportFile(ProxySettings proxySettings, IEnumerable<IConnectivityTopGroup> connectivityTopGroups)
        {
            // The returned path is not used. The file is written before the session check, so it
            // is produced even when no logs are sent.
            _clientDiagnosticsReportGenerator.GenerateReportFile(proxySettings, connectivityTopGroups);

            // Logs are shipped only when a session exists. Without a session, the method ends
            // after writing the report.
            if (_toolbarContext.Session != null)
            {
                var notesForLogShipping = "Sending logs after client tried connectivity check";
                
                // The note and the UserConnectivity source mark these logs as coming from the
                // connectivity check.
                await _logShippingServiceFactory().SendToolbarLogs(notesForLogShipping, LogSource.UserConnectivity);
            }
        }
    }
}
