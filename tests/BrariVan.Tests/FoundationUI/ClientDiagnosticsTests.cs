/*
 * Builds a small hierarchy of fake apps, groups and addresses that all answer synchronously. It
 * feeds this hierarchy to the real diagnostics dialog through a faked config client and top-group
 * factory, and checks what the dialog shows after one CheckConnectivity call. Each address
 * remembers the proxy settings it was checked with, so the test can follow the settings down the
 * hierarchy.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The proxy dialog's connectivity check: every app of the diagnostics configuration is checked
    // through the settings under test; an app is connected when all its visible addresses answer,
    // partially when some do, and the dialog sums the apps up the same way.
    public class ClientDiagnosticsTests
    {
        /// <summary>
        /// An address that either answers or times out; it raises CheckStarted, sets its last
        /// result and raises CheckComplete before returning an already completed task.
        /// </summary>
        private sealed class Address : IConnectivityAddress
        {
            private readonly bool _answers;
            public Address(bool answers) => _answers = answers;
            public string Title => "service";
            public string Host => "service.corp";
            public int? Port => 443;
            public string Url => null;
            /// <summary>
            /// Events start with empty handlers, so raising them without subscribers is harmless.
            /// </summary>
            public event Action CheckStarted = () => { };
            public event Action CheckCancelled = () => { };
            public event Action<ConnectionResult> CheckComplete = _ => { };
            public ConnectionResult LastCompletedCheckResult { get; private set; }
            /// <summary>
            /// Set on every check; it lets the test prove which settings instance arrived at the
            /// address.
            /// </summary>
            public ProxySettings CheckedWith;

            public Task<ConnectionResult> CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
            {
                CheckedWith = proxySettings;
                CheckStarted();
                // Success when the address answers, otherwise Timeout, which counts as not
                // connected.
                LastCompletedCheckResult = new ConnectionResult { Result = _answers ? ConnectionResultType.Success : ConnectionResultType.Timeout };
                CheckComplete(LastCompletedCheckResult);
                return Task.FromResult(LastCompletedCheckResult);
            }
        }

        /// <summary>
        /// A group of addresses that may be hidden; it checks all of its addresses concurrently and
        /// finishes when all are done.
        /// </summary>
        private sealed class Group : IConnectivityGroup
        {
            public Group(bool hidden, params Address[] addresses) { Hidden = hidden; ConnectivityItems = addresses.ToReadOnlyArray<IConnectivityAddress>(); }
            public string Title => "region";
            public bool Hidden { get; }
            public IReadOnlyArray<IConnectivityAddress> ConnectivityItems { get; }
            public Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken) =>
                Task.WhenAll(ConnectivityItems.Select(a => a.CheckConnectivity(proxySettings, cancellationToken)));
        }

        /// <summary>
        /// An app-level top group that is never hidden; it raises CheckStarted before its groups
        /// are checked and CheckComplete after all of them finish.
        /// </summary>
        private sealed class App : IConnectivityTopGroup
        {
            public App(string title, params Group[] groups) { Title = title; ConnectivityGroups = groups.ToReadOnlyArray<IConnectivityGroup>(); }
            public string Title { get; }
            public bool Hidden => false;
            public IReadOnlyArray<IConnectivityGroup> ConnectivityGroups { get; }
            public event Action CheckStarted = () => { };
            public event Action CheckCancelled = () => { };
            public event Action CheckComplete = () => { };

            public async Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
            {
                CheckStarted();
                // Waits for every group, so CheckComplete fires only once all addresses have
                // results.
                await Task.WhenAll(ConnectivityGroups.Select(g => g.CheckConnectivity(proxySettings, cancellationToken)));
                CheckComplete();
            }
        }

        [Fact]
        public async Task Each_app_is_checked_through_the_settings_under_test_and_the_outcome_is_summed_up()
        {
            var address = new Address(true);
            // Pricing has a visible group where both addresses answer and a hidden group whose
            // only address times out; it is expected to be Connected, so the hidden failure does
            // not count. Research has one answering and one failing address, giving
            // PartiallyConnected.
            var apps = new[]
            {
                new App("Pricing", new Group(false, address, new Address(true)), new Group(true, new Address(false))),
                new App("Research", new Group(false, new Address(true), new Address(false))),
            };
            // The config lists the two apps only by title; the order here is the order the dialog
            // must show.
            var config = new ToolbarUpdaterTests.Fake<IClientDiagnosticsConfigDto>().Returns("ConnectivityDiagnosticItems", new[]
            {
                new ToolbarUpdaterTests.Fake<IConnectivityAppDto>().Returns("Title", "Pricing").Object,
                new ToolbarUpdaterTests.Fake<IConnectivityAppDto>().Returns("Title", "Research").Object,
            }).Object;
            var client = new ToolbarUpdaterTests.Fake<IClientDiagnosticsConfigServiceClient>().Returns("GetFullClientDiagnosticsConfig", Task.FromResult(config)).Object;
            // Maps each config entry to the fake app with the same title; Single throws if a title
            // has no match or more than one.
            var topGroups = new ToolbarUpdaterTests.Fake<IConnectivityTopGroupFactory>()
                .On("Create", a => apps.Single(app => app.Title == ((IConnectivityAppDto)a[0]).Title)).Object;
            // The real view-model factories are used, so the items and their statuses come from
            // the dialog's own logic, applied to the fake groups.
            var dialog = new ClientDiagnosticsDialogViewModel(client, topGroups,
                new ConnectivityTopGroupViewModelFactory(new ConnectivityGroupViewModelFactory(), new ConnectivityAddressViewModelFactory()),
                new ToolbarUpdaterTests.Fake<IClientDiagnosticsReportService>().Object);
            // A manual proxy instance whose identity is checked at the address level.
            var manual = new ProxySettings(ProxySettingsType.Manual, new ProxyDetails(new Uri("http://proxy.corp:3128"), null));

            await dialog.CheckConnectivity(manual);

            // The same instance, not a copy, must pass from the dialog through the app and group
            // down to the address.
            Assert.Same(manual, address.CheckedWith);
            var items = dialog.ConnectivityDiagnosticItems.ToArray();
            Assert.Equal(new[] { "Pricing", "Research" }, items.Select(i => i.Title));
            // One Connected app and one PartiallyConnected app sum up to PartiallyConnected for
            // the dialog.
            Assert.Equal(new[] { AggregatedConnectivityStatus.Connected, AggregatedConnectivityStatus.PartiallyConnected }, items.Select(i => i.Status).ToArray());
            // Three items matches Pricing's three addresses, the one in the hidden group included.
            Assert.Equal(3, items[0].ConnectivityItems.Length);
            Assert.Equal(AggregatedConnectivityStatus.PartiallyConnected, dialog.Status);
            // The dialog must leave its busy state once the awaited check returns.
            Assert.False(dialog.IsBusy);
        }
    }
}
