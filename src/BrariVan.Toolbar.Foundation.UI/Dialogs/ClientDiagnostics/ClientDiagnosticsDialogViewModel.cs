/*
 * Runs the connectivity check behind the proxy dialog. One CancellationTokenSource is shared by
 * checks and Close, and each new check cancels the previous one and replaces it. A check loads the
 * full diagnostics configuration, drops hidden top groups and wraps each remaining group in a view
 * model. It then checks them all through the given proxy settings. Status goes to Testing, then to
 * the combined result, to Unknown on cancellation or to NotConnected on any other failure. The
 * report commands use the proxy settings of the last check that loaded and the models behind the
 * view models shown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    /// <summary>
    /// The connectivity check of the proxy dialog: each check reads the diagnostics configuration,
    /// checks every app's addresses through the given proxy settings and shows the outcome per app
    /// and overall; the report commands show or mail the last check's results. Closing, or a new
    /// check, cancels the running one.
    /// </summary>
    [ManualRegistration]
    internal class ClientDiagnosticsDialogViewModel : ViewModelBase, IClientDiagnosticsDialogViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<ClientDiagnosticsDialogViewModel>();

        private readonly IClientDiagnosticsConfigServiceClient _configServiceClient;
        private readonly IConnectivityTopGroupFactory _topGroupFactory;
        private readonly IConnectivityTopGroupViewModelFactory _topGroupViewModelFactory;
        private readonly IClientDiagnosticsReportService _reportService;
        /// <summary>
        /// Empty until a check has loaded the configuration.
        /// </summary>
        private IReadOnlyArray<IConnectivityTopGroupViewModel> _items = new IConnectivityTopGroupViewModel[0].ToReadOnlyArray();
        /// <summary>
        /// Created up front, so Close or the first check can cancel without a null check.
        /// </summary>
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        /// <summary>
        /// Null until a check has loaded the configuration; the report commands stay disabled while
        /// it is null.
        /// </summary>
        private ProxySettings _checkedProxySettings;
        private bool _isBusy;
        private AggregatedConnectivityStatus _status;

        public ClientDiagnosticsDialogViewModel(IClientDiagnosticsConfigServiceClient configServiceClient, IConnectivityTopGroupFactory topGroupFactory,
            IConnectivityTopGroupViewModelFactory topGroupViewModelFactory, IClientDiagnosticsReportService reportService)
        {
            _configServiceClient = configServiceClient;
            _topGroupFactory = topGroupFactory;
            _topGroupViewModelFactory = topGroupViewModelFactory;
            _reportService = reportService;
            ShowReportCommand = new ActionCommand(() => _reportService.ShowReport(_checkedProxySettings, Models()), () => _checkedProxySettings != null);
            CopyForEmailCommand = new AwaitableActionCommand(() => _reportService.CopyForEmail(_checkedProxySettings, Models()), () => _checkedProxySettings != null);
        }

        public IReadOnlyArray<IConnectivityTopGroupViewModel> ConnectivityDiagnosticItems
        {
            get => _items;
            private set
            {
                _items = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShowReportCommand { get; }

        public ICommand CopyForEmailCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public AggregatedConnectivityStatus Status
        {
            get => _status;
            private set
            {
                if (value == _status) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public async Task CheckConnectivity(ProxySettings proxySettings)
        {
            _cancellation.Cancel();
            // The local copy lets the finally block tell whether a newer check has replaced this
            // one.
            var cancellation = _cancellation = new CancellationTokenSource();
            IsBusy = true;
            Status = AggregatedConnectivityStatus.Testing;
            try
            {
                var config = await _configServiceClient.GetFullClientDiagnosticsConfig(cancellation.Token);
                var items = config.ConnectivityDiagnosticItems
                    .Select(_topGroupFactory.Create)
                    .Where(group => !group.Hidden)
                    .Select(_topGroupViewModelFactory.Create)
                    .ToArray();
                ConnectivityDiagnosticItems = items.ToReadOnlyArray();
                // Set before the checks finish, so a report can show partial results. It keeps its
                // value even if this check is later cancelled.
                _checkedProxySettings = proxySettings;
                await Task.WhenAll(items.Select(item => item.CheckConnectivity(proxySettings, cancellation.Token)));
                Status = Aggregate(items);
            }
            catch (OperationCanceledException)
            {
                Status = AggregatedConnectivityStatus.Unknown;
            }
            catch (Exception e)
            {
                Log.Error("Connectivity check failed", e);
                Status = AggregatedConnectivityStatus.NotConnected;
            }
            finally
            {
                // Only the latest check clears IsBusy, so an older check ending late does not hide
                // the busy state of the running one.
                if (cancellation == _cancellation)
                    IsBusy = false;
            }
        }

        public void Close()
        {
            _cancellation.Cancel();
        }

        /// <summary>
        /// Uses the models behind the view models currently shown, which the last check to load
        /// created.
        /// </summary>
        private IConnectivityTopGroup[] Models() => ConnectivityDiagnosticItems.Select(item => item.Model).ToArray();

        /// <summary>
        /// An empty list, or any group still Unknown, gives Unknown; all Connected gives Connected;
        /// all NotConnected gives NotConnected. Anything else, for example one Connected and one
        /// NotConnected, gives PartiallyConnected.
        /// </summary>
        private static AggregatedConnectivityStatus Aggregate(IConnectivityTopGroupViewModel[] items)
        {
            if (items.Length == 0 || items.Any(i => i.Status == AggregatedConnectivityStatus.Unknown))
                return AggregatedConnectivityStatus.Unknown;
            if (items.All(i => i.Status == AggregatedConnectivityStatus.Connected))
                return AggregatedConnectivityStatus.Connected;
            return items.All(i => i.Status == AggregatedConnectivityStatus.NotConnected)
                ? AggregatedConnectivityStatus.NotConnected
                : AggregatedConnectivityStatus.PartiallyConnected;
        }
    }
}
