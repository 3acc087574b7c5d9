/*
 * Feeds JSON shaped like the apps service's response through Newtonsoft.Json into
 * MyAppsResponseDto, wraps it in AppsDto and runs AppDetailsConverter over it, keying the results
 * by AppKey. The tests pin down several behaviours: how each technology string maps to an AppType,
 * how web settings and startup token kinds fall back to defaults, how null fields read, and that a
 * repeated key fails the whole conversion. The Engines fake records which engine and alias the
 * converter asks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Http.MyAppsService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.MyApps
{
    // The apps service's answer read as the service client reads it, then turned into app details
    // by the converter the toolbar registers. The browser engine factory is the test's.
    public class AppDetailsConverterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so Asked starts empty in every test.
        /// </summary>
        private readonly Engines _engines = new Engines();

        [Fact]
        public void The_services_catalogue_becomes_app_details_of_each_technology()
        {
            var details = Convert(@"{
              'myApps': [
                { 'appId': 11, 'application': { 'appGeneral': { 'applicationKey': 'Notes', 'technology': 'Native', 'launch': 'TOOLBAR', 'startupTokenTypeId': 'Signed_Startup_Token' },
                    'packageLocations': [ { 'environment': 'Prod', 'downloadUrl': 'https://apps.test/tbws/api/download/Notes/Prod/2.zip?x=1', 'version': '2' } ] } },
                { 'appId': 12, 'application': { 'appGeneral': { 'applicationKey': 'Quotes', 'technology': 'Web', 'launch': 'ANYWHERE' },
                    'appWeb': { 'appBrowser': 'Chrome', 'appBrowserPackageAlias': 'latest', 'scrollBarsMode': 'HIDDEN', 'startupAuthenticationType': 'NONE', 'expiredSsoCookieStrategy': 'RESTART_APP' } } },
                { 'appId': 13, 'application': { 'appGeneral': { 'applicationKey': 'Blotter', 'technology': 'DSEntryPoint', 'defaultWorkspaceKey': 'ws1' },
                    'appDesktopShellEntryPoint': { 'bundle': 'Shell', 'entryPointKey': 'blotter' } } },
                { 'appId': 14, 'application': { 'appGeneral': { 'applicationKey': 'Shell', 'technology': 'DSBundle' }, 'appDesktopShellBundle': { 'supportsWorkspaces': true } } },
                { 'appId': 15, 'application': { 'appGeneral': { 'applicationKey': 'Chat', 'technology': 'Electron' }, 'appElectron': { 'electronVersionAlias': 'stable' } } },
                { 'appId': 16, 'application': { 'appGeneral': { 'applicationKey': 'AutobahnElectron', 'technology': 'Native' },
                    'packageLocations': [ { 'environment': 'Prod', 'downloadUrl': '/e.zip', 'version': '9.1', 'packageAliasRelations': [ { 'alias': 'stable' } ] } ] } }
              ],
              'workspaces': [ { 'key': 'ws1', 'name': 'Trading' } ]
            }");

            // Native maps to Exe. Launch TOOLBAR gives LaunchExclusively true, while Quotes with
            // ANYWHERE gives false. "Signed_Startup_Token" maps to SignedStartupToken.
            var notes = details["Notes"];
            Assert.Equal(AppType.Exe, notes.AppType);
            Assert.True(notes.LaunchExclusively);
            Assert.Equal(StartupTokenKind.SignedStartupToken, notes.StartupTokenDetails.TokenKind);
            // The expected URL keeps only the path and query, with the key Notes in the path
            // replaced by appId 11.
            Assert.Equal("/tbws/api/download/11/Prod/2.zip?x=1", notes.PackageLocations.Single().Url);

            var quotes = details["Quotes"];
            Assert.Equal(AppType.Web, quotes.AppType);
            Assert.False(quotes.LaunchExclusively);
            Assert.Equal(ScrollBarMode.Hidden, quotes.ScrollBarMode);
            Assert.Equal(WebAuthenticationType.None, quotes.WebAuthenticationType);
            Assert.Equal(ExpiredSsoCookieStrategy.RestartApp, quotes.ExpiredSsoCookieStrategy);
            // appBrowser Chrome with alias latest is asked for as the Chromium engine with
            // "latest". Asked holds a single entry, so no other app asked for an engine with an
            // alias.
            Assert.Equal("Chromium latest", _engines.Asked.Single());

            var blotter = details["Blotter"];
            Assert.Equal(AppType.DesktopShellEntryPoint, blotter.AppType);
            // Blotter sets no supportsWorkspaces itself; the only true value in the catalogue is
            // on bundle Shell, which Blotter's entry point names. Its defaultWorkspaceKey ws1
            // resolves to the workspace named Trading.
            Assert.True(blotter.SupportsWorkspaces);
            Assert.Equal("Trading", blotter.WorkspaceDetails.Name);
            Assert.Equal(AppType.DesktopShellBundle, details["Shell"].AppType);

            Assert.Equal(AppType.Electron, details["Chat"].AppType);
            // Chat's alias "stable" resolves to "9.1", the version of the AutobahnElectron package
            // whose alias relation is "stable".
            Assert.Equal("9.1", details["Chat"].ElectronDetails.ElectronVersionAlias);
        }

        [Fact]
        public void Unset_web_settings_and_token_kinds_take_their_defaults()
        {
            var details = Convert(@"{ 'myApps': [
                { 'appId': 1, 'application': { 'appGeneral': { 'applicationKey': 'A', 'technology': 'Web', 'startupTokenTypeId': 'none' } } },
                { 'appId': 2, 'application': { 'appGeneral': { 'applicationKey': 'B', 'technology': 'Web', 'startupTokenTypeId': 'something new' } } } ] }");

            // "none" maps to None, while the unknown id "something new" falls back to
            // SamlAssertion.
            Assert.Equal(StartupTokenKind.None, details["A"].StartupTokenDetails.TokenKind);
            Assert.Equal(StartupTokenKind.SamlAssertion, details["B"].StartupTokenDetails.TokenKind);
            // With no appWeb block, scroll bars, authentication and expired cookie strategy take
            // Default, ProvideWebSSOCookies and DoNothing.
            Assert.Equal(ScrollBarMode.Default, details["A"].ScrollBarMode);
            Assert.Equal(WebAuthenticationType.ProvideWebSSOCookies, details["A"].WebAuthenticationType);
            Assert.Equal(ExpiredSsoCookieStrategy.DoNothing, details["A"].ExpiredSsoCookieStrategy);
        }

        [Fact]
        public void A_dotnet_app_started_from_a_jnlp_is_a_multi_config_java_app_and_one_without_technology_is_undefined()
        {
            var details = Convert(@"{ 'myApps': [
                { 'appId': 1, 'application': { 'appGeneral': { 'applicationKey': 'J', 'technology': '.Net' },
                    'packageLocations': [ { 'environment': 'Prod', 'downloadUrl': '/j.zip', 'version': '1', 'entryPoint': 'Start.JNLP' } ] } },
                { 'appId': 2, 'application': { 'appGeneral': { 'applicationKey': 'N', 'technology': '.Net' } } },
                { 'appId': 3, 'application': { 'appGeneral': { 'applicationKey': 'U' } } } ] }");

            // The .Net app whose package entry point is a .JNLP file becomes a multi-config
            // MultiConfigJava app. The .Net app without packages stays DotNet, and the app with no
            // technology is Undefined.
            Assert.Equal(AppType.MultiConfigJava, details["J"].AppType);
            Assert.True(details["J"].IsMultiConfigApp);
            Assert.Equal(AppType.DotNet, details["N"].AppType);
            Assert.False(details["N"].IsMultiConfigApp);
            Assert.Equal(AppType.Undefined, details["U"].AppType);
        }

        [Fact]
        public void A_null_close_confirmation_or_prerequisite_list_reads_as_unset()
        {
            var details = Convert(@"{ 'myApps': [
                { 'appId': 1, 'application': { 'appGeneral': { 'applicationKey': 'A', 'technology': 'Web' },
                    'appWeb': { 'closeConfirmationStatus': null },
                    'systemRequirements': [ { 'message': 'Needs a newer Windows', 'prerequisites': null } ] } } ] }");

            // A null closeConfirmationStatus leaves close confirmation enabled, and null
            // prerequisites read as an empty list rather than null.
            Assert.True(details["A"].EnableCloseConfirmation);
            Assert.Empty(details["A"].SystemRequirements.Single().Prerequisites);
        }

        [Fact]
        public void Two_apps_with_one_key_fail_the_whole_catalogue()
        {
            // Both apps use key A. The ArgumentException may come from the converter or from the
            // ToDictionary in Convert, which throws it on a repeated key; either way no details
            // are returned.
            Assert.Throws<ArgumentException>(() => Convert(@"{ 'myApps': [
                { 'appId': 1, 'application': { 'appGeneral': { 'applicationKey': 'A', 'technology': 'Web' } } },
                { 'appId': 2, 'application': { 'appGeneral': { 'applicationKey': 'A', 'technology': 'Web' } } } ] }"));
        }

        private Dictionary<string, IAppDetails> Convert(string json)
        {
            // Single quotes become double quotes, so the JSON can sit in verbatim strings without
            // escaping. Any apostrophe inside a value would change too.
            var response = JsonConvert.DeserializeObject<MyAppsResponseDto>(json.Replace('\'', '"'));
            var dto = new AppsDto(response.AppDetails, response.Workspaces, null, null, response.ConnectedLocationName, response.Attributes);
            // A new converter is built for each call, with an empty command line; only the engine
            // factory is the test's own.
            var converter = new AppDetailsConverter(new CommandLineArguments(new string[0]), new EnforcedPackageVersionProvider(null),
                _engines, new ElectronEngineVersionProvider());
            // Keyed by AppKey, so each test looks apps up by the keys in its JSON.
            return converter.Convert(dto).ToDictionary(x => x.AppKey);
        }

        private sealed class Engines : IBrowserEngineDescriptorsFactory
        {
            public readonly List<string> Asked = new List<string>();

            public BrowserEngineDescriptor GetEngineDescriptor(BrowserEngineType type, string versionAlias = null)
            {
                // Only calls that pass an alias are recorded, so calls without one never show in
                // Asked.
                if (versionAlias != null)
                {
                    Asked.Add(type + " " + versionAlias);
                }

                // The descriptor is named after the engine type and carries the alias it was asked
                // with.
                return new BrowserEngineDescriptor(type, type.ToString(), versionAlias, false, false);
            }

            public void SetChromiumHostVersions(PackageLocation[] chromiumHostVersions) { }
            public BrowserEngineDescriptor DefaultChromium => null;
            public BrowserEngineDescriptor PreviousChromium => null;
            public BrowserEngineDescriptor LatestChromium => null;
            public BrowserEngineDescriptor DefaultIE => null;
            public BrowserEngineDescriptor CompatibleIE => null;
            public string DefaultVersionAlias => "default";
            public string LatestVersionAlias => "latest";
            public string PreviousVersionAlias => "previous";
            public string LatestX64BitVersionAlias => null;
            public string PreviousX64BitVersionAlias => null;
            public string DefaultX64BitVersionAlias => null;
        }
    }
}
