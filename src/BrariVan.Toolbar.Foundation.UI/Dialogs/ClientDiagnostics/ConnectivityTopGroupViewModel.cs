/*
 * Shows one top group of the connectivity diagnostics as a flat list of rows plus an overall
 * status. The constructor lays out each visible group's row followed by its address rows, then
 * follows the model's check events. A start shows Testing, a cancel shows Unknown, and a completed
 * check recomputes the status from the last results of the visible addresses. CheckConnectivity
 * only hands the run to the model, whose events then drive the status.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    /// <summary>
    /// One app's part of the diagnostics: its visible groups, each followed by its addresses, and
    /// the status of its last check: connected when every address answered, not connected when
    /// none did, partially connected otherwise.
    /// </summary>
    [ManualRegistration]
    internal class ConnectivityTopGroupViewModel : ViewModelBase, IConnectivityTopGroupViewModel
    {
        private AggregatedConnectivityStatus _status;

        public ConnectivityTopGroupViewModel(IConnectivityTopGroup model, IConnectivityGroupViewModelFactory groupViewModelFactory,
            IConnectivityAddressViewModelFactory addressViewModelFactory)
        {
            Model = model;
            // One flat list, not a tree, so a group row comes right before its address rows;
            // hidden groups add neither.
            var items = new List<IConnectivityItemViewModel>();
            foreach (var group in model.ConnectivityGroups.Where(g => !g.Hidden))
            {
                items.Add(groupViewModelFactory.Create(group));
                items.AddRange(group.ConnectivityItems.Select(addressViewModelFactory.Create));
            }
            ConnectivityItems = items.ToReadOnlyArray();

            model.CheckStarted += () => Status = AggregatedConnectivityStatus.Testing;
            model.CheckCancelled += () => Status = AggregatedConnectivityStatus.Unknown;
            model.CheckComplete += () => Status = Aggregate();
        }

        public string Title => Model.Title;

        public IReadOnlyArray<IConnectivityItemViewModel> ConnectivityItems { get; }

        public IConnectivityTopGroup Model { get; }

        public AggregatedConnectivityStatus Status
        {
            get => _status;
            private set
            {
                if (value == _status) return;
                _status = value;
                OnPropertyChanged();
                // StatusText is computed from Status, so its change is announced along with it.
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public string StatusText
        {
            get
            {
                switch (Status)
                {
                    case AggregatedConnectivityStatus.Testing: return "Testing...";
                    case AggregatedConnectivityStatus.Connected: return "Connected";
                    case AggregatedConnectivityStatus.NotConnected: return "Not connected";
                    case AggregatedConnectivityStatus.PartiallyConnected: return "Partially connected";
                    // Unknown has no text.
                    default: return string.Empty;
                }
            }
        }

        public Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
        {
            return Model.CheckConnectivity(proxySettings, cancellationToken);
        }

        private AggregatedConnectivityStatus Aggregate()
        {
            var results = Model.ConnectivityGroups
                .Where(g => !g.Hidden)
                .SelectMany(g => g.ConnectivityItems)
                .Select(a => a.LastCompletedCheckResult)
                .ToArray();
            // With no visible address, or with any visible address that has not completed a check,
            // the status is Unknown rather than a partial count.
            if (results.Length == 0 || results.Any(r => r == null))
                return AggregatedConnectivityStatus.Unknown;
            if (results.All(r => r.Success))
                return AggregatedConnectivityStatus.Connected;
            // Example: three results with two successes give PartiallyConnected, and three
            // failures give NotConnected.
            return results.Any(r => r.Success) ? AggregatedConnectivityStatus.PartiallyConnected : AggregatedConnectivityStatus.NotConnected;
        }
    }
}
