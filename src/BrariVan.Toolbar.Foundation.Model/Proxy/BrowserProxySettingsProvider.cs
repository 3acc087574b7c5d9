/*
 * Decides which proxy settings browsers should use. Initialize reads the configured settings and
 * keeps Manual or None as they are, publishing a reason event for each of those two types. System
 * settings are replaced by the outcome of a sequence of checks against the OS proxy. Those checks
 * resolve the proxy for the toolbar server URI, read a feature flag, test whether the interop
 * WebSocket address is bypassed, and compare the proxy picked for region-specific test URLs with
 * the toolbar's. Each outcome either keeps System mode or switches to a fixed Direct or Manual
 * proxy, and publishes an analytic event with the reason and proxy address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.ProxyResolving;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.WinHTTP;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

[ManualRegistration]
internal sealed class BrowserProxySettingsProvider : IBrowserProxySettingsProvider
{
    private static readonly ILog Log = LogManager.GetLogger<BrowserProxySettingsProvider>();

    /// <summary>
    /// Entries come in pairs per region, and GetCheckAddresses picks them by position, so
    /// reordering this array changes which region checks which URLs.
    /// </summary>
    private static readonly Uri[] ConnectivityChecksAddresses = new[]
    {
        new Uri("https://uk-primary.connectivity.example/wstest"),
        new Uri("https://uk-secondary.connectivity.example/wstest"),
        new Uri("https://us-primary.connectivity.example/wstest"),
        new Uri("https://us-secondary.connectivity.example/wstest"),
        new Uri("https://sg-primary.connectivity.example/wstest"),
        new Uri("https://sg-secondary.connectivity.example/wstest")
    };

    /// <summary>
    /// Stays null until Initialize runs; the ProxySettings property falls back to the configured
    /// provider settings until then.
    /// </summary>
    private ProxySettings _proxySettings;
    private bool _directTestProxyEventRaised;
    private readonly IProxySettingsProvider _proxySettingsProvider;
    private readonly IInteropConnectionSettingsProvider _interopConnectionSettingsProvider;
    private readonly IToolbarContext _toolbarContext;
    private readonly DataAccess.FeatureFlags.IFeatureFlagManager _featureFlagManager;
    private readonly IWebProxyProvider _webProxyProvider;
    private readonly IAutopushAnalyticServiceClient _analyticServiceClient;
    private readonly IBespokeMISServiceClient _bespokeMISServiceClient;

    public BrowserProxySettingsProvider(
        IProxySettingsProvider proxySettingsProvider,
        IInteropConnectionSettingsProvider interopConnectionSettingsProvider, 
        IToolbarContext toolbarContext,
        DataAccess.FeatureFlags.IFeatureFlagManager featureFlagManager,
        IWebProxyProvider webProxyProvider,
        IAutopushAnalyticServiceClient analyticServiceClient,
        IBespokeMISServiceClient bespokeMISServiceClient
    )
    {
        _proxySettingsProvider = proxySettingsProvider;
        _interopConnectionSettingsProvider = interopConnectionSettingsProvider; 
        _toolbarContext = toolbarContext;
        _featureFlagManager = featureFlagManager;
        _webProxyProvider = webProxyProvider;
        _analyticServiceClient = analyticServiceClient;
        _bespokeMISServiceClient = bespokeMISServiceClient;
    }

    /// <summary>
    /// Must be awaited before ProxySettings reflects the resolved choice for System mode.
    /// </summary>
    public async Task Initialize()
    {
        _proxySettings = _proxySettingsProvider.ProxySettings;

        // At this point ProxySettings returns the just-copied configured settings, so only the
        // configured System type goes on to resolution.
        if (ProxySettings.Type != ProxySettingsType.System)
        {
            Log.Info("Check for localhost bypassed because Manual or Direct proxy is configured");
            
            if (ProxySettings.Type == ProxySettingsType.None)
                _analyticServiceClient.EnqueueEventPublish(
                    ProxyResolvingReasonEvent.Create(
                        ProxySelectionReason.PreconfiguredDirect,
                        _proxySettings?.Details?.Address?.ToString() ?? ""
                    )
                );
            else if (ProxySettings.Type == ProxySettingsType.Manual)
                _analyticServiceClient.EnqueueEventPublish(
                    ProxyResolvingReasonEvent.Create(
                        ProxySelectionReason.PreconfiguredManual,
                        _proxySettings?.Details?.Address?.ToString() ?? ""
                    )
                );

            return;
        }
        
        _proxySettings = await ResolveBrowserProxySettingsFromSystem();
    }

    /// <summary>
    /// Before Initialize, or when it has not yet set a value, this returns the configured settings
    /// unchanged.
    /// </summary>
    public ProxySettings ProxySettings => _proxySettings ?? _proxySettingsProvider.ProxySettings;

    /// <summary>
    /// Checks run in a fixed order and the first match wins: the forcing flag, then the plexus
    /// bypass test, then the internal location, a Direct toolbar proxy, and matching test URLs.
    /// Each match publishes a reason event before returning.
    /// </summary>
    private async Task<ProxySettings> ResolveBrowserProxySettingsFromSystem()
    {
        Log.Info("Resolving fixed proxy settings for browsers from system proxy settings");

        var systemProxy = _webProxyProvider.GetSystemWebProxy();
        var toolbarProxyUrl = systemProxy.GetProxy(_toolbarContext.Location.ToolbarServerUri);

        if (Equals(toolbarProxyUrl, _toolbarContext.Location.ToolbarServerUri))
        {
            // # PNG-3546 WebProxySettings returns Toolbar's url if no proxy configured in OS
            // we replace with null to denote Direct mode specifically
            toolbarProxyUrl = null;
        }

        Log.Info($"Toolbar url {_toolbarContext.Location.ToolbarServerUri} proxy resolved to {toolbarProxyUrl?.AbsoluteUri ?? "Direct"}");

        // Computed before any check so every fallback branch returns the same Direct or Manual
        // settings derived from the toolbar proxy.
        var fixedProxySettings = ConvertToProxySettings(toolbarProxyUrl);
        
        // The call passes false as the default value for this flag.
        var fallbackToManualOverride = await _featureFlagManager.GetFlagValueAsync(
            "toolbar.browsers.forcibly_fallback_to_manual_proxy",
            false
        );

        if (fallbackToManualOverride)
        {
            Log.Info("Forcibly falling back to fixed proxy because of feature flag toolbar.browsers.forcibly_fallback_to_manual_proxy");
            _analyticServiceClient.EnqueueEventPublish(
                ProxyResolvingReasonEvent.Create(
                    ProxySelectionReason.ForciblyFallbackToManualFlag,
                    fixedProxySettings?.Details?.Address?.ToString() ?? ""
                )
            );

            return fixedProxySettings;
        }
        
        // If the plexus address is not bypassed, all later checks are skipped and the fixed
        // settings are used.
        if (IsPlexusUriBypassedBySystemProxySafe(systemProxy))
        {
            if (_toolbarContext.Location.IsInternal)
            {
                Log.Info("Current environment is internal, so skipping websocket resolving checks and continue using System proxy for browsers.");
                _analyticServiceClient.EnqueueEventPublish(
                    ProxyResolvingReasonEvent.Create(
                        ProxySelectionReason.InternalLocation,
                        ProxySettings.System?.Details?.Address?.ToString() ?? ""
                    )
                );

                return ProxySettings.System;
            }

            // A null proxy here means the toolbar server is reached directly, as set above when
            // GetProxy returned the server URI itself.
            if (toolbarProxyUrl == null)
            {
                Log.Info("Toolbar url proxy resolved to Direct, so skipping websocket resolving checks and continue using System proxy for browsers");
                _analyticServiceClient.EnqueueEventPublish(
                    ProxyResolvingReasonEvent.Create(
                        ProxySelectionReason.TbwsProxyResolvedAsDirect,
                        ProxySettings.System?.Details?.Address?.ToString() ?? ""
                    )
                );

                return ProxySettings.System;
            }

            // Only reached with a non-null toolbar proxy, so the test URLs are compared against a
            // real proxy address.
            if (IsWebSocketsProxyResolvingCorrectly(systemProxy, toolbarProxyUrl))
            {
                Log.Info("Continue using System proxy for browsers, because plexus url is bypassed by system proxy and test web-sockets urls have been resolved correctly by the proxy");
                _analyticServiceClient.EnqueueEventPublish(
                    ProxyResolvingReasonEvent.Create(
                        ProxySelectionReason.ConnectivityChecksSameAsTbwsProxy,
                        ProxySettings.System?.Details?.Address?.ToString() ?? ""
                    )
                );

                return ProxySettings.System;
            }

            Log.Info("Tests web-socket urls have been resolved incorrectly. Falling back to manual proxy");
            _analyticServiceClient.EnqueueEventPublish(
                ProxyResolvingReasonEvent.Create(
                    ProxySelectionReason.ConnectivityChecksDifferentFromTbwsProxy,
                    fixedProxySettings?.Details?.Address?.ToString() ?? ""
                )
            );

            // Returns Manual settings here, because toolbarProxyUrl is known to be non-null on
            // this path.
            return fixedProxySettings;
        }

        Log.Info("Plexus url is not bypassed by system proxy. Falling back to manual proxy");
        _analyticServiceClient.EnqueueEventPublish(
            ProxyResolvingReasonEvent.Create(
                ProxySelectionReason.PlexusUriNotBypassedBySystemProxy,
                fixedProxySettings?.Details?.Address?.ToString() ?? ""
            )
        );

        return fixedProxySettings;
    }

    /// <summary>
    /// A null proxy URI becomes ProxySettings.None (Direct); any other becomes Manual pointing at
    /// that URI.
    /// </summary>
    private static ProxySettings ConvertToProxySettings(Uri toolbarProxyUrl)
    {
        if (toolbarProxyUrl == null)
        {
            Log.Warn("Changing proxy type for browsers to Direct");
            return ProxySettings.None;
        }

        Log.Warn($"Changing proxy type for browsers to Manual {toolbarProxyUrl}");
        return new ProxySettings(
            ProxySettingsType.Manual,
            // Better to set Address rather than Host, where Host stores System provided hostname resolving for the case when automatic detection is used in system
            // e.g. http://wpadsrv/wpad.dat script resolves proxy_host.name.com to 192.168.217.3 - we shall replace Host with "proxy_host.name.com"
            new ProxyDetails(toolbarProxyUrl, null)
        );
    }

    /// <summary>
    /// Every test URL must resolve to the same proxy as the toolbar; the first mismatch returns
    /// false without checking the rest.
    /// </summary>
    private bool IsWebSocketsProxyResolvingCorrectly(IWebProxy systemProxy, Uri toolbarProxyUrl)
    {
        var checkSubset = GetCheckAddresses().ToList();
        Log.Info($"Checking {checkSubset.Count} tests urls are resolved equally as Toolbar url.");
        foreach (var addr in checkSubset)
            if (!IsResolvedProxySameAsForToolbar(addr, systemProxy, toolbarProxyUrl))
                return false;

        Log.Info($"All {checkSubset.Count} test urls have been resolved equally");
        return true;
    }

    private bool IsResolvedProxySameAsForToolbar(Uri testUrl, IWebProxy systemProxy, Uri toolbarUrlProxy)
    {
        Log.Info($"Checking if proxy for {testUrl} is resolved to the same proxy as Toolbar {toolbarUrlProxy}");
        // GetProxy returns the test URL itself when the system proxy bypasses it, which the Equals
        // check below relies on.
        var resolvedProxyForWssTestUrl = systemProxy.GetProxy(testUrl);
        Log.Info($"Test url {testUrl} proxy resolved to {resolvedProxyForWssTestUrl}. Toolbar url proxy resolved to {toolbarUrlProxy}.");
        if (Equals(toolbarUrlProxy, resolvedProxyForWssTestUrl))
        {
            Log.Info($"Test url {testUrl} has been resolved equally with Toolbar url as {toolbarUrlProxy} by system proxy");
            return true;
        }

        // True when the system proxy would send this test URL directly while the toolbar goes
        // through a proxy.
        var resolvedDirect = Equals(resolvedProxyForWssTestUrl, testUrl);
        if (!_directTestProxyEventRaised && resolvedDirect)
        {
            var info = new Dictionary<string, string>
            {
                ["userid"] = _toolbarContext.Session?.UserLogin,
                ["location"] = _toolbarContext.Location.Name,
                ["url"] = testUrl.ToString()
            };

            _bespokeMISServiceClient.RegisterEvent(
                "TBNG", "direct-proxy-switch", info);
        }
        Log.Warn($"Proxy for url {testUrl} has been resolved to proxy {resolvedProxyForWssTestUrl} which is different from Toolbar proxy {toolbarUrlProxy}");
        return false;
    }

    /// <summary>
    /// UK, US and SG each take their own two entries, e.g. US uses indices 2 and 3; any other
    /// region checks all six.
    /// </summary>
    private IEnumerable<Uri> GetCheckAddresses()
    {
        switch (_toolbarContext.ConnectedLocation.Region)
        {
            case "UK":
                return ConnectivityChecksAddresses.Skip(0).Take(2);
            case "US":
                return ConnectivityChecksAddresses.Skip(2).Take(2);
            case "SG":
                return ConnectivityChecksAddresses.Skip(4).Take(2);
            default:
                return ConnectivityChecksAddresses;
        }
    }

    /// <summary>
    /// Wraps the real check so any exception counts as bypassed, letting resolution continue on the
    /// System path.
    /// </summary>
    private bool IsPlexusUriBypassedBySystemProxySafe(IWebProxy systemProxy)
    {
        var plexusUri = _interopConnectionSettingsProvider.WebSocketServerAddress;
        // Without a configured WebSocket address, a fixed loopback address is tested instead.
        if (plexusUri == null)
            plexusUri = new Uri("ws://127.0.0.1:55200");

        Log.InfoFormat("Checking if plexus address {0} is bypassed by system proxy", plexusUri);
        try
        {
            return IsPlexusUriBypassedBySystemProxy(systemProxy, plexusUri);
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Exception while checking whether plexus url is bypassed by system proxy or not. Assuming it is bypassed as a fallback.", ex);
            return true;
        }
    }

    /// <summary>
    /// The answer is decided by the first of several sources that applies. The system proxy must
    /// report the address bypassed first. Then a PAC-configured default proxy decides. Otherwise
    /// the underlying WebProxy is read by reflection and checked for a missing proxy, the
    /// bypass-local flag, and the bypass patterns.
    /// </summary>
    private bool IsPlexusUriBypassedBySystemProxy(IWebProxy systemProxy, Uri plexusUri)
    {
        if (!systemProxy.IsBypassed(plexusUri))
        {
            Log.InfoFormat("Default system proxy check doesn't bypass plexus address {0}", plexusUri);
            return false;
        }

        // When the default proxy is a WinHttpWebProxy, its own IsBypassed answer is final and the
        // bypass-list checks below are skipped.
        if (_webProxyProvider.IsDefaultWebProxyConfiguredByPacScript())
        {
            if (_webProxyProvider.GetDefaultWebProxy().IsBypassed(plexusUri))
            {
                Log.InfoFormat("System proxy auto-config script bypasses plexus address {0}", plexusUri);
                return true;
            }

            Log.WarnFormat("System proxy auto-config script does not bypass plexus address {0}", plexusUri);
            return false;
        }

        Log.InfoFormat("Checking whether system proxy bypasses plexus address {0}", plexusUri);
        var webProxy = GetWebProxy(systemProxy);
        // A null here means reflection found no usable WebProxy, and that is treated as bypassed.
        if (webProxy == null)
        {
            Log.InfoFormat("System proxy has no address specified, so assuming plexus address {0} bypassed", plexusUri);
            return true;
        }

        if (webProxy.BypassProxyOnLocal)
        {
            Log.InfoFormat("System proxy has 'bypass local' flag, so assuming plexus address {0} bypassed", plexusUri);
            return true;
        }

        // Each bypass entry is used as a case-insensitive regular expression against the full
        // plexus URI; any single match counts as bypassed.
        foreach (var bypassObject in webProxy.BypassArrayList)
        {
            var regex = new System.Text.RegularExpressions.Regex((string)bypassObject, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            if (regex.IsMatch(plexusUri.AbsoluteUri))
            {
                Log.InfoFormat("System proxy has rule for bypassing plexus address {0}", plexusUri);
                return true;
            }
        }

        Log.WarnFormat("System proxy doesn't bypass plexus address {0}", plexusUri);
        return false;
    }

    private static WebProxy GetWebProxy(IWebProxy webProxy)
    {
        // Reads a non-public instance field named webProxy on the runtime type. Null comes back if
        // the field does not exist or holds something other than a WebProxy.
        var field = webProxy.GetType().GetField("webProxy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (field == null)
            return null;

        return field.GetValue(webProxy) as WebProxy;
    }
}
