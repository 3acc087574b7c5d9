/*
 * View model for a dialog that can run a diagnostics report, cancel the run, copy the report text
 * to the clipboard, open the report file, show proxy settings or open support contacts. State
 * moves from Initial to Testing, and then to TestComplete on success or back to Initial on
 * cancellation or error. TestConnection and CancelTesting share one CancellationTokenSource, and
 * Close also cancels, so closing stops a report that is still running. All commands are created
 * once in the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError
{
    public class StartupConnectionErrorViewModel : DialogViewModelBase, IStartupConnectionErrorViewModel
    {
        private readonly IProxySettingsService _proxySettingsService;
        private readonly IClientDiagnosticsReportGenerator _reportGenerator;
        private readonly ISupportService _supportService;
        private readonly IClientDiagnosticsReportService _reportService;

        /// <summary>
        /// Non-null only while a test is running; both TestConnection's finally block and
        /// CancelTesting reset it to null.
        /// </summary>
        private CancellationTokenSource _testCanceller;
        /// <summary>
        /// Set only when a test completes; CopyForEmail and DownloadReport read it, so they rely on
        /// a finished test.
        /// </summary>
        private ReportInfo _reportInfo;
        private AwaitableActionCommand _supportContactsCommand;
        private ActionCommand _copyForEmailCommand;
        private ActionCommand _downloadReportCommand;
        private IAsyncCommand _showProxySettingsCommand;
        private AwaitableActionCommand _testConnectionCommand;
        private ActionCommand _cancelTestingCommand;
        private ActionCommand _closeCommand;

        public StartupConnectionErrorViewModel(
            IProxySettingsService proxySettingsService,
            IClientDiagnosticsReportGenerator reportGenerator,
            ISupportService supportService,
            IClientDiagnosticsReportService reportService)
        {
            _proxySettingsService = proxySettingsService;
            _reportGenerator = reportGenerator;
            _supportService = supportService;
            _reportService = reportService;

            ShowProxySettingsCommand = new AwaitableActionCommand(ShowProxySettings);
            SupportContactsCommand = new AwaitableActionCommand(SupportContacts);
            TestConnectionCommand = new AwaitableActionCommand(TestConnection);

            CancelTestingCommand = new ActionCommand(CancelTesting);
            DownloadReportCommand = new ActionCommand(DownloadReport);
            CopyForEmailCommand = new ActionCommand(CopyForEmail);

            // Closing from this command passes a null result, unlike the proxy path, which passes
            // true.
            CloseCommand = new ActionCommand(() => Close(null));
        }

        public AwaitableActionCommand SupportContactsCommand
        {
            get => _supportContactsCommand;
            private set
            {
                if (Equals(value, _supportContactsCommand)) return;
                _supportContactsCommand = value;
                OnPropertyChanged(nameof(SupportContactsCommand));
            }
        }

        public ActionCommand CopyForEmailCommand
        {
            get => _copyForEmailCommand;
            private set
            {
                if (Equals(value, _copyForEmailCommand)) return;
                _copyForEmailCommand = value;
                OnPropertyChanged(nameof(CopyForEmailCommand));
            }
        }

        public ActionCommand DownloadReportCommand
        {
            get => _downloadReportCommand;
            private set
            {
                if (Equals(value, _downloadReportCommand)) return;
                _downloadReportCommand = value;
                OnPropertyChanged(nameof(DownloadReportCommand));
            }
        }

        public ConnectionDialogState State
        {
            get => _state;
            private set
            {
                if (value == _state) return;
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public override string Title => "Autobahn";
        public override Theme Theme => Theme.Light;

        /// <summary>
        /// The running test is cancelled before the dialog hides and closes, so report generation
        /// is told to stop.
        /// </summary>
        public override void Close(bool? result)
        {
            CancelTesting();
            IsVisible = false;
            base.Close(result);
        }

        /// <summary>
        /// The dialog starts visible, and only Close, or an outside setter, hides it.
        /// </summary>
        private bool _isVisible = true;
        private ConnectionDialogState _state;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public IAsyncCommand ShowProxySettingsCommand
        {
            get => _showProxySettingsCommand;
            private set
            {
                if (Equals(value, _showProxySettingsCommand)) return;
                _showProxySettingsCommand = value;
                OnPropertyChanged(nameof(ShowProxySettingsCommand));
            }
        }

        public AwaitableActionCommand TestConnectionCommand
        {
            get => _testConnectionCommand;
            private set
            {
                if (Equals(value, _testConnectionCommand)) return;
                _testConnectionCommand = value;
                OnPropertyChanged(nameof(TestConnectionCommand));
            }
        }

        public ActionCommand CancelTestingCommand
        {
            get => _cancelTestingCommand;
            private set
            {
                if (Equals(value, _cancelTestingCommand)) return;
                _cancelTestingCommand = value;
                OnPropertyChanged(nameof(CancelTestingCommand));
            }
        }

        public ActionCommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                if (Equals(value, _closeCommand)) return;
                _closeCommand = value;
                OnPropertyChanged(nameof(CloseCommand));
            }
        }

        private async Task TestConnection()
        {
            // State switches to Testing before the token source exists, so a cancel in that gap
            // only resets the state.
            State = ConnectionDialogState.Testing;
            try
            {
                _testCanceller = new CancellationTokenSource();
                 _reportInfo = await _reportGenerator.GenerateFullReportFileAsync(true, _testCanceller.Token);
                 State = ConnectionDialogState.TestComplete;
            }
            catch (OperationCanceledException)
            {
                Log.Info($"Testing cancelled");
                State = ConnectionDialogState.Initial;
            }
            catch (Exception e)
            {
                Log.Error($"Error on testing connectivity", e);
                State = ConnectionDialogState.Initial;
            }
            finally
            {
                // Clears the source on every outcome, including success, so a later CancelTesting
                // finds nothing to cancel.
                _testCanceller = null;
            }
        }

        private void CancelTesting()
        {
            // Only a running test goes back to Initial; a TestComplete state is kept so the report
            // commands stay usable.
            if (State == ConnectionDialogState.Testing)
                State = ConnectionDialogState.Initial;

            if (_testCanceller != null)
            {
                try
                {
                    // Cancel runs the token's registered callbacks, which can throw; that error is
                    // logged and not passed on.
                    _testCanceller.Cancel();
                } catch(Exception e)
                {
                    Log.Error($"Error on test cancelling", e);
                }

                _testCanceller = null;
            }
        }

        private void CopyForEmail()
        {
            // Copies the text of the last completed report, for example so it can be pasted into
            // an email.
            Clipboard.SetText(_reportInfo.Text);
        }

        private void DownloadReport()
        {
            _reportService.ShowReport(_reportInfo.FilePath);
        }

        private async Task ShowProxySettings()
        {
            // A running test is stopped before the proxy dialog opens; a true result from that
            // dialog closes this one with true.
            CancelTesting();
            if (await _proxySettingsService.ShowProxySettingsDialog(this))
            {
                Close(true);
            }
        }

        private async Task SupportContacts()
        {
            await _supportService.OpenContactDetailsAsync();
        }
    }
}
