/*
 * Turns a browser engine type and version alias into a BrowserEngineDescriptor, choosing the
 * Chromium version and its 32- or 64-bit variant. SetChromiumHostVersions stores DefaultMapping
 * from the installed package aliases, and GetEngineDescriptor later puts it in place of any alias
 * starting with "default". Command-line arguments can force the engine type or the alias, or turn
 * off automatic bitness, and a feature flag can also turn it off. When automatic bitness is off,
 * an "_x64" suffix on the alias decides the variant instead of the operating system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    [ManualRegistration]
    public class BrowserEngineDescriptorsFactory : IBrowserEngineDescriptorsFactory
    {
        /// <summary>
        /// Evaluated on first use, so the OS service is queried only when a descriptor needs the
        /// operating system's bitness.
        /// </summary>
        private readonly Lazy<bool> _is64Bitness;
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly ICommandLineArguments _commandLineArguments;

        private const string X64BitBrowserSuffix = "_x64";


        public string DefaultVersionAlias { get; } = "default";
        public string LatestVersionAlias { get; } = "latest";
        public string PreviousVersionAlias { get; } = "previous";
        /// <summary>
        /// This is the alias that "default" aliases resolve to. While it is null, a "default" alias
        /// is resolved like any other alias.
        /// </summary>
        public string DefaultMapping { get; set; }
        public string LatestX64BitVersionAlias { get; }
        public string PreviousX64BitVersionAlias { get; }
        public string DefaultX64BitVersionAlias { get; }


        public BrowserEngineDescriptor DefaultChromium => GetEngineDescriptor(BrowserEngineType.Chromium, DefaultVersionAlias);
        public BrowserEngineDescriptor PreviousChromium => GetEngineDescriptor(BrowserEngineType.Chromium, PreviousVersionAlias);
        public BrowserEngineDescriptor LatestChromium => GetEngineDescriptor(BrowserEngineType.Chromium, LatestVersionAlias);
        public BrowserEngineDescriptor DefaultIE => GetEngineDescriptor(BrowserEngineType.InternetExplorer);
        public BrowserEngineDescriptor CompatibleIE => GetEngineDescriptor(BrowserEngineType.InternetExplorerCompatible);
        public BrowserEngineDescriptor DefaultWebView2 => GetEngineDescriptor(BrowserEngineType.WebView2);


        public BrowserEngineDescriptorsFactory(IOSVersionService osVersionService,
                                               IFeatureFlagManager featureFlagManager,
                                               ICommandLineArguments commandLineArguments)
        {
            _featureFlagManager = featureFlagManager;
            _is64Bitness = new Lazy<bool>(() => osVersionService.Description.Bitness == OSBitness.X64);
            _commandLineArguments = commandLineArguments;

            // Yields "latest_x64", "previous_x64" and "default_x64".
            LatestX64BitVersionAlias = LatestVersionAlias + X64BitBrowserSuffix;
            PreviousX64BitVersionAlias = PreviousVersionAlias + X64BitBrowserSuffix;
            DefaultX64BitVersionAlias = DefaultVersionAlias + X64BitBrowserSuffix;

        }


        public void SetChromiumHostVersions(PackageLocation[] chromiumHostVersions)
        {
            // Aliases are scanned in package order, so the first match in the earliest package
            // wins.
            var allAliases = chromiumHostVersions.SelectMany(location => location.Aliases).ToList();

            // Example: aliases "default", "latest", "previous" give "latest", which replaces any
            // earlier mapping.
            var trackedVersion = allAliases.FirstOrDefault(s => s.StartsWith(LatestVersionAlias, StringComparison.InvariantCultureIgnoreCase) ||
                                                                s.StartsWith(PreviousVersionAlias, StringComparison.InvariantCultureIgnoreCase));

            if (!string.IsNullOrEmpty(trackedVersion))
            {
                DefaultMapping = trackedVersion;
            }
            else if(DefaultMapping == null)
            {
                // This runs only when nothing has been mapped yet, and takes the first alias that
                // does not start with "default". This check is case-sensitive, unlike the one
                // above, and with no aliases DefaultMapping stays null.
                DefaultMapping = allAliases.FirstOrDefault(s => !s.StartsWith(DefaultVersionAlias));
            }
        }

        public BrowserEngineDescriptor GetEngineDescriptor(BrowserEngineType type, string versionAlias = null)
        {
            versionAlias = versionAlias?.Trim();
            // Built from the caller's type and trimmed alias before the command-line overrides
            // below replace them.
            var cacheKey = "Type:" + type + ", Alias:" + versionAlias;
            // A forced alias also turns off automatic bitness, so its own "_x64" suffix decides
            // the variant.
            var autoBitnessForEngineDisabled = IsAutoBitnessForEngineDisabled() || !string.IsNullOrEmpty(_commandLineArguments.ForceBrowserVersionAlias);

            type = _commandLineArguments.ForceBrowserType ?? type;

            if (type == BrowserEngineType.Chromium)
            {
                versionAlias = !string.IsNullOrEmpty(_commandLineArguments.ForceBrowserVersionAlias)
                                   ? _commandLineArguments.ForceBrowserVersionAlias
                                   : versionAlias ?? DefaultVersionAlias;

                // Matches both "default" and "default_x64". Example: with DefaultMapping "latest"
                // and automatic bitness on, "default" yields "latest_x64" on a 64-bit OS. With it
                // off, "default" yields "latest" and "default_x64" yields "latest_x64".
                if (DefaultMapping != null && versionAlias.StartsWith(DefaultVersionAlias, StringComparison.InvariantCultureIgnoreCase))
                {
                    var is64Bit = autoBitnessForEngineDisabled
                                      ? ClarifyIs64BitBrowser(versionAlias)
                                      : _is64Bitness.Value;
                    var chromiumVersion = DefaultMapping + (is64Bit ? X64BitBrowserSuffix : "");
                    return new BrowserEngineDescriptor(type, chromiumVersion, chromiumVersion, false, is64Bit, cacheKey);
                }
                else
                {
                    var is64Bit = autoBitnessForEngineDisabled
                                      ? ClarifyIs64BitBrowser(versionAlias)
                                      : _is64Bitness.Value;
                    // The returned version is always lowercase, but the suffix checks below read
                    // the original alias without regard to case.
                    var chromiumVersion = versionAlias.ToLowerInvariant();

                    // With automatic bitness on, the suffix is made to match the OS: on 64-bit
                    // "latest" becomes "latest_x64", and on 32-bit "Previous_X64" becomes
                    // "previous". When it is off, the lowercased alias is used as it is.
                    if (!autoBitnessForEngineDisabled)
                    {
                        var explicit64Bit = versionAlias.EndsWith(X64BitBrowserSuffix, StringComparison.InvariantCultureIgnoreCase);

                        if (!explicit64Bit && is64Bit)
                        {
                            chromiumVersion += is64Bit ? X64BitBrowserSuffix : "";
                        }
                        else if (explicit64Bit && !is64Bit)
                        {
                            chromiumVersion = chromiumVersion.Remove(chromiumVersion.Length - X64BitBrowserSuffix.Length);
                        }
                    }

                    return new BrowserEngineDescriptor(type, chromiumVersion, chromiumVersion, false, is64Bit, cacheKey);
                }
            }

            // Non-Chromium engines ignore the alias and take the engine type name as their
            // version, with the OS bitness.
            return new BrowserEngineDescriptor(type, type.ToString(), type.ToString(), false, _is64Bitness.Value, cacheKey);
        }

        private bool ClarifyIs64BitBrowser(string versionAlias)
        {
            return versionAlias.EndsWith(X64BitBrowserSuffix, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool IsAutoBitnessForEngineDisabled()
        {
            return _commandLineArguments.DisableChromiumAutoBitness ||
                   _featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.chromium.disable_engine_auto_bitness", false);
        }
    }
}
