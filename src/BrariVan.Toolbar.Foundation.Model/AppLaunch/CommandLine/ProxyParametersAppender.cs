/*
 * Turns proxy settings into the toolbar.proxy.* launch keys, always naming the proxy type for
 * None, System and Manual settings. The launch-parameter provider calls it after the legacy
 * appender, on the same dictionary. System settings are resolved against the location URI, and
 * resolver failures are logged instead of thrown. A manual setting with no address is downgraded
 * to "direct". An unrecognised settings type adds nothing.
 */
using System;
using Common.Logging;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using System.Diagnostics.CodeAnalysis;
using Common.Logging.Configuration;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine
{
    internal sealed class ProxyParametersAppender : IProxyParametersAppender, ICommandLineParametersAppender
    {
        private readonly ISystemProxyResolver _systemProxyResolver;

        public ProxyParametersAppender(ISystemProxyResolver systemProxyResolver)
        {
            _systemProxyResolver = systemProxyResolver;
        }

        /// <summary>
        /// Adds at most one type key, one address key and up to three credential keys.
        /// </summary>
        public void AppendParameters(ProxySettings proxySettings, AppType appType, Uri locationUri, IDictionary<string, string> dictionary)
        {
            switch (proxySettings.Type)
            {
                case ProxySettingsType.None:
                    dictionary.Add("toolbar.proxy.type", "direct");
                    break;
                case ProxySettingsType.System:
                    dictionary.Add("toolbar.proxy.type", "system");
                    try
                    {
                        var proxyUri = _systemProxyResolver.ResolveSystemProxy(locationUri);
                        // No address is written when the resolver returns null or the location
                        // itself, which means direct access applies. Only the type key "system"
                        // remains.
                        if (proxyUri != null && proxyUri != locationUri)
                        {
                            dictionary.Add("toolbar.proxy.address", proxyUri.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the resolver is swallowed here, so the launch goes
                        // ahead with only the type key.
                        Log.WarnFormat("Exception while resolving system proxy", ex);
                    }
                    break;
                case ProxySettingsType.Manual:
                    var proxyAddress = proxySettings.Details.Address;
                    // Without an address, the type is reported as "direct" and credentials are not
                    // considered.
                    if (proxyAddress == null)
                    {
                        Log.WarnFormat("Proxy set to 'manual', but proxy address not specified");
                        dictionary.Add("toolbar.proxy.type", "direct");
                        break;
                    }
                    dictionary.Add("toolbar.proxy.type", "manual");
                    dictionary.Add("toolbar.proxy.address", proxyAddress.ToString());
                    var credential = proxySettings.Details.Credential;
                    if (credential == null)
                    {
                        break;
                    }
                    // Each credential part is added only when non-empty, so a credential with just
                    // a user name yields only the username key.
                    if (!string.IsNullOrEmpty(credential.UserName))
                    {
                        dictionary.Add("toolbar.proxy.credential.username", credential.UserName);
                    }
                    if (!string.IsNullOrEmpty(credential.Domain))
                    {
                        dictionary.Add("toolbar.proxy.credential.domain", credential.Domain);
                    }
                    if (!string.IsNullOrEmpty(credential.Password))
                    {
                        dictionary.Add("toolbar.proxy.credential.password", credential.Password);
                    }
                    break;
                // Unknown types add no keys, unlike the legacy appender, which throws.
                default:
                    break;
            }
        }

        /// <summary>
        /// One logger is shared by all instances and created when the type is initialised.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<ProxyParametersAppender>();
    }
}
