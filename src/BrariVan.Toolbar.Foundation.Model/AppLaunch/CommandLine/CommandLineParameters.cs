/*
 * Holds the string keys of launch settings as public constants, grouped by the prefix in each
 * value: abprof., toolbar., magneto., synapse., wadk., http. and https., plus four keys with no
 * prefix at all. Because they are const, each value is copied into every assembly compiled against
 * it, so a changed value reaches those assemblies only after they are rebuilt. Member names and
 * value prefixes do not always agree, so trace a key by its string value rather than by its member
 * name.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine
{
    public static class CommandLineParameters
    {
        public const string IdentityProvider = "toolbar.identityProvider";
        public const string Login = "abprof.username";
        public const string LogDirectory = "abprof.log_dir";
        public const string WebSsoPresent = "abprof.websso_cookie.present";
        public const string TnCAccepted = "abprof.tc_accepted";
        public const string ToolbarUrl = "abprof.download_url";
        public const string ToolbarEnvironment = "toolbar.environment";
        public const string ToolbarLocation = "toolbar.location";
        public const string ToolbarIsInternal = "toolbar.isInternal";
        public const string ToolbarIsSecondaryAccount = "toolbar.isSecondaryAccount";
        public const string ToolbarApplicationData = "toolbar.appDataDirectory";
        public const string ToolbarUriSchemaName = "toolbar.uriSchemaName";
        public const string ToolbarAppKeyName = "toolbar.appKey";
        public const string ToolbarAppVersion = "toolbar.appVersion";
        public const string ToolbarLaunchReferrer = "toolbar.launchReferrer";
        public const string ToolbarNetworkSpecific = "toolbar.networkspecific";

        public const string MagnetoHostId = "magneto.hostId";
        /// <summary>
        /// The value uses the toolbar. prefix and wording different from the member name; go by the
        /// string, not the name.
        /// </summary>
        public const string MagnetoLegacyAppsDebugEnabled = "toolbar.isMagnetoSupportLegacyWindowOpenSupported";
        public const string DefaultWorkspaceId = "magneto.defaultWorkspaceId";
        public const string MagnetoShowRunningWindowsGroup = "toolbar.showRunningWindows";
        public const string MagnetoIsAutomationEnabled = "toolbar.isMagnetoAutomationEnabled";
        public const string RememberedLayoutChoiceOnLaunch = "toolbar.initialLayoutChoice";
        public const string RememberedDontAskExitChoiceOnLaunch = "toolbar.initialDontAskExitChoice";
        public const string MagnetoIPCSendTimeout = "magneto.sendTimeout";

        public const string MagnetoRemoteDockManagerMode = "magneto.remoteDockManagerMode";

        /// <summary>
        /// magnetismEnabled, enableGestures and enableAvalonDockHook, together with
        /// softwareRendering below, are the only keys without a dotted prefix.
        /// </summary>
        public const string MagnetismEnabled = "magnetismEnabled";
        public const string MagnetoGesturesEnabled = "enableGestures";
        public const string MagnetoAvalonDockHookEnabled = "enableAvalonDockHook";
        public const string MagnetoTopmostWindowsAppLaunchEnabled = "toolbar.isTopmostNavigationEnabled";
        public const string WADKValidator = "wadk.validator";
        public const string ForceSoftwareRendering = "softwareRendering";
        public const string ToolbarAppInstanceId = "toolbar.appInstanceId";

        public const string SynapseEndpoint = "synapse.endpoint";
        /// <summary>
        /// This key is kept apart from ToolbarAppInstanceId; the two values differ in prefix, so
        /// each one has to be read on its own.
        /// </summary>
        public const string SynapseAppInstanceId = "synapse.appInstanceId";

        public const string NoSaml = "toolbar.noSaml";
        public const string LastLogin = "toolbar.lastLogin";
        /// <summary>
        /// The Legacy keys split the proxy into host and port and give separate pairs under http.
        /// and https. They keep the username and password under abprof. and the NTLM domain under
        /// http.auth.ntlm.
        /// </summary>
        public const string LegacyProxyAutodetect = "abprof.proxyAutodetect";
        public const string LegacyProxyHost = "http.proxyHost";
        public const string LegacyProxyPort = "http.proxyPort";
        public const string LegacyProxyHostHttps = "https.proxyHost";
        public const string LegacyProxyPortHttps = "https.proxyPort";
        public const string LegacyProxyUsername = "abprof.proxyUsername";
        public const string LegacyProxyPassword = "abprof.proxyPassword";
        public const string LegacyProxyDomain = "http.auth.ntlm.domain";

        /// <summary>
        /// The toolbar.proxy. keys carry a type and a single address instead of host and port
        /// pairs, with username, domain and password nested under credential.
        /// </summary>
        public const string ProxyType = "toolbar.proxy.type";
        public const string ProxyAddress = "toolbar.proxy.address";
        public const string ProxyCredentialName = "toolbar.proxy.credential.username";
        public const string ProxyCredentialDomain = "toolbar.proxy.credential.domain";
        public const string ProxyCredentialPassword = "toolbar.proxy.credential.password";
    }
}
