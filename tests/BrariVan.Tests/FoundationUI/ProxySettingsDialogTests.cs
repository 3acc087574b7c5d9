/*
 * Each test builds a fresh dialog over a repository that always loads a manual proxy with
 * credentials and records every save. The configurator, restart service and diagnostics dialog are
 * fakes whose recorded arguments show what Apply and Test connection passed on. Close results are
 * collected from CloseObservable, so a dialog that stays open leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The proxy settings dialog over the settings repository: it opens on the saved settings, saves
    // and applies the edited ones, restarts the toolbar when its caller asks, and refuses a manual
    // proxy without a valid host and port.
    public class ProxySettingsDialogTests
    {
        /// <summary>
        /// Every saved settings instance, in order; the tests expect exactly one save or none.
        /// </summary>
        private readonly List<ProxySettings> _saved = new List<ProxySettings>();
        private readonly ToolbarUpdaterTests.Fake<IProxyConfigurator> _configurator = new ToolbarUpdaterTests.Fake<IProxyConfigurator>();
        private readonly ToolbarUpdaterTests.Fake<IRestartToolbarService> _restart = new ToolbarUpdaterTests.Fake<IRestartToolbarService>();
        private readonly ToolbarUpdaterTests.Fake<IClientDiagnosticsDialogViewModel> _diagnostics = new ToolbarUpdaterTests.Fake<IClientDiagnosticsDialogViewModel>();

        /// <summary>
        /// Nested so that it can append to the owning test's private list.
        /// </summary>
        private sealed class Repository : IProxySettingsRepository
        {
            private readonly ProxySettingsDialogTests _test;
            public Repository(ProxySettingsDialogTests test) => _test = test;

            /// <summary>
            /// Loads host proxy.corp, port 8080, user "jo" and domain "CORP", which become the
            /// dialog's initial fields.
            /// </summary>
            public Task<ProxySettings> LoadProxySettingsAsync() =>
                Task.FromResult(new ProxySettings(ProxySettingsType.Manual, new ProxyDetails(new Uri("http://proxy.corp:8080"), new NetworkCredential("jo", "pw", "CORP"))));

            public Task SaveProxySettingsAsync(ProxySettings proxySettings)
            {
                _test._saved.Add(proxySettings);
                return Task.FromResult(0);
            }
        }

        private ProxySettingsDialogViewModel Dialog(List<bool?> closes)
        {
            // The restart service is wrapped in a Lazy, so its fake is reached only when the
            // dialog actually uses it.
            var dialog = new ProxySettingsDialogViewModel(new Repository(this), _configurator.Object,
                new Lazy<IRestartToolbarService>(() => _restart.Object), () => null, _diagnostics.Object);
            // Each close result is appended; a successful apply closes the dialog with true.
            dialog.CloseObservable.Subscribe(closes.Add);
            return dialog;
        }

        [Fact]
        public async Task Apply_saves_and_applies_the_edited_proxy_then_restarts_when_asked()
        {
            var closes = new List<bool?>();
            var dialog = Dialog(closes);
            // Asks for a restart before applying, so Apply must follow the save with RestartAsync.
            dialog.RestartRequired = true;
            Assert.Equal(ProxySettingsType.Manual, dialog.Type);
            Assert.Equal("proxy.corp", dialog.Host);
            Assert.Equal("8080", dialog.Port);
            Assert.True(dialog.UseCredential);
            Assert.Equal("CORP", dialog.Domain);

            // Only the port changes; host, credential and domain keep their loaded values.
            dialog.Port = "3128";
            await dialog.ApplyCommand.ExecuteAsync(null);

            var saved = Assert.Single(_saved);
            Assert.Equal(new Uri("http://proxy.corp:3128/"), saved.Details.Address);
            // The credential is carried over from the loaded settings even though only the port
            // was edited.
            Assert.Equal("jo", saved.Details.Credential.UserName);
            // The configurator receives the very instance that was saved.
            Assert.Same(saved, Assert.Single(_configurator.Args("Configure"))[0]);
            Assert.Equal(new bool?[] { true }, closes);
            // The restart is requested with the proxy-change shutdown reason.
            Assert.Equal(BrariVan.Toolbar.Foundation.UserSettings.ShutdownReason.RestartAfterUserChangedProxySettings, Assert.Single(_restart.Args("RestartAsync"))[0]);
        }

        [Fact]
        public async Task System_proxy_is_saved_with_empty_details_and_no_restart_unless_asked()
        {
            var closes = new List<bool?>();
            var dialog = Dialog(closes);
            // Switching to System makes the loaded host and port irrelevant to what is saved.
            dialog.Type = ProxySettingsType.System;

            await dialog.ApplyCommand.ExecuteAsync(null);

            var saved = Assert.Single(_saved);
            Assert.Equal(ProxySettingsType.System, saved.Type);
            Assert.NotNull(saved.Details);
            // System settings keep a non-null Details object whose Address is null.
            Assert.Null(saved.Details.Address);
            // RestartRequired was left unset, so applying must not restart.
            Assert.Empty(_restart.Args("RestartAsync"));
        }

        /// <summary>
        /// Empty host, empty port, and a port of 70000, which lies above the largest TCP port,
        /// 65535.
        /// </summary>
        [Theory]
        [InlineData("", "8080")]
        [InlineData("proxy.corp", "")]
        [InlineData("proxy.corp", "70000")]
        public async Task A_manual_proxy_without_a_valid_host_and_port_is_neither_saved_nor_tested(string host, string port)
        {
            var closes = new List<bool?>();
            var dialog = Dialog(closes);
            dialog.Host = host;
            dialog.Port = port;

            await dialog.ApplyCommand.ExecuteAsync(null);
            // The test command is cast to IAsyncCommand so its execution can be awaited.
            await ((BrariVan.Toolbar.Foundation.UI.Common.Commands.IAsyncCommand)dialog.TestConnectionCommand).ExecuteAsync(null);

            // The dialog reports an error, saves nothing, stays open and never starts a
            // connectivity check.
            Assert.NotNull(dialog.Error);
            Assert.Empty(_saved);
            Assert.Empty(closes);
            Assert.Empty(_diagnostics.Args("CheckConnectivity"));
        }

        [Fact]
        public async Task Test_connection_checks_the_edited_settings_without_saving_them()
        {
            var dialog = Dialog(new List<bool?>());
            // Only the host is edited, so the check must use the edited host together with the
            // loaded port.
            dialog.Host = "other.corp";

            await ((BrariVan.Toolbar.Foundation.UI.Common.Commands.IAsyncCommand)dialog.TestConnectionCommand).ExecuteAsync(null);

            // The settings built from the form are what reach CheckConnectivity, and the
            // repository stays untouched.
            var tested = (ProxySettings)Assert.Single(_diagnostics.Args("CheckConnectivity"))[0];
            Assert.Equal("other.corp", tested.Details.Address.Host);
            Assert.Empty(_saved);
        }
    }
}
