/*
 * Turns the effective proxy configuration into AUTOBAHN_PROXY_* variables for a launching app. It
 * first picks the URI that system proxy resolution is asked about and which settings source
 * applies, then writes a proxy type and, where known, an address and credential parts. Keys are
 * only ever set, never removed, so a caller-supplied dictionary may still hold an address from
 * elsewhere when the type written here is direct.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    internal sealed class ProxyEnvironmentVariablesProvider : IProxyEnvironmentVariablesProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<ProxyEnvironmentVariablesProvider>();

        private readonly IProxySettingsProvider _proxySettingsProvider;
        private readonly IBrowserProxySettingsProvider _browserProxySettingsProvider;
        private readonly ISystemProxyResolver _systemProxyResolver;
        private readonly IToolbarContext _toolbarContext;

        public ProxyEnvironmentVariablesProvider(IProxySettingsProvider proxySettingsProvider,
            IBrowserProxySettingsProvider browserProxySettingsProvider, 
            ISystemProxyResolver systemProxyResolver, 
            IToolbarContext toolbarContext)
        {
            _proxySettingsProvider = proxySettingsProvider;
            _browserProxySettingsProvider = browserProxySettingsProvider;
            _systemProxyResolver = systemProxyResolver;
            _toolbarContext = toolbarContext;
        }

        public void PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary)
        {
            // Only Web apps with a LocationUrl are resolved against their own URL; everything else
            // uses the toolbar server URI. A relative LocationUrl makes the Uri constructor throw
            // UriFormatException, which reaches the caller.
            var appUri = launchMessage.Launchable.Type == AppType.Web && !string.IsNullOrEmpty(launchMessage.LocationUrl)
                ? new Uri(launchMessage.LocationUrl, UriKind.Absolute) 
                : _toolbarContext.Location.ToolbarServerUri;

            // Electron apps and the listed app keys take browser proxy settings; all other apps
            // take the general proxy settings. AppKey comparison is exact and case-sensitive.
            var proxySettings = launchMessage.Launchable.Type == AppType.Electron || launchMessage.AppKey == "Pandora"
                                || launchMessage.AppKey == "ElectronNotifier" || launchMessage.AppKey == "ChromiumHost" ||  launchMessage.AppKey == "TBNG-STATISTICS"
                    ? _browserProxySettingsProvider.ProxySettings
                    : _proxySettingsProvider.ProxySettings;

            // A type other than None, System or Manual sets no proxy keys at all.
            switch (proxySettings.Type)
            {
                case ProxySettingsType.None:
                    environmentDictionary["AUTOBAHN_PROXY_TYPE"] = "direct";
                    break;
                case ProxySettingsType.System:
                    environmentDictionary["AUTOBAHN_PROXY_TYPE"] = "system";
                    try
                    {
                        // A resolution failure is logged and leaves the type as "system" with no
                        // address.
                        var proxyAddress = _systemProxyResolver.ResolveSystemProxy(appUri);
                        // The documentation on WebProxy.GetProxy says it can return the origin address if no proxy should be used
                        if (proxyAddress != null && proxyAddress != appUri)
                        {
                            environmentDictionary["AUTOBAHN_PROXY_ADDRESS"] = proxyAddress.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WarnFormat("Exception while resolving system proxy", ex);
                    }
                    break;
                case ProxySettingsType.Manual:
                    var configuredProxyAddress = proxySettings.Details.Address;
                    // A manual type with no address falls back to "direct" and returns before any
                    // credential is exported.
                    if (configuredProxyAddress == null)
                    {
                        Log.WarnFormat("Proxy set to 'manual', but proxy address not specified");
                        environmentDictionary["AUTOBAHN_PROXY_TYPE"] = "direct";
                        return;
                    }

                    environmentDictionary["AUTOBAHN_PROXY_TYPE"] = "manual";
                    environmentDictionary["AUTOBAHN_PROXY_ADDRESS"] = configuredProxyAddress.ToString();

                    // Without a credential only the type and address are exported; otherwise each
                    // of user name, domain and password is written only when non-empty.
                    var credential = proxySettings.Details.Credential;
                    if (credential == null)
                        return;
                    
                    if (!string.IsNullOrEmpty(credential.UserName))
                        environmentDictionary["AUTOBAHN_PROXY_USER_NAME"] = credential.UserName;

                    if (!string.IsNullOrEmpty(credential.Domain))
                        environmentDictionary["AUTOBAHN_PROXY_USER_DOMAIN"] = credential.Domain;

                    if (!string.IsNullOrEmpty(credential.Password))
                        environmentDictionary["AUTOBAHN_PROXY_USER_PASSWORD"] = credential.Password;

                    break;
            }
        }
    }
}
