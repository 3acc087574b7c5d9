/*
 * Builds the environment block handed to a launched app. One dictionary passes through four stages
 * in fixed order: toolbar session and location values, interop broker values, proxy values, then
 * an empty NODE_OPTIONS entry for Electron-style apps. Stages mostly write through the indexer, so
 * a later stage overwrites a key set earlier or already present in a caller-supplied dictionary,
 * while NODE_OPTIONS is only added when absent. The interop stage reads PLEXUS_APP_INSTANCE_ID
 * back from the same dictionary, so a caller can seed it beforehand.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    internal sealed class EnvironmentVariablesProvider : IEnvironmentVariablesProvider
    {
        private readonly IInteropEnvironmentVariablesProvider _interopEnvironmentVariablesProvider;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly INetworkSpecificProvider _networkSpecificProvider;
        private readonly IProxyEnvironmentVariablesProvider _proxyEnvironmentVariablesProvider;
        private readonly IPandoraAvailabilityChecker _mainUiTypeChecker;

        public EnvironmentVariablesProvider(
            IInteropEnvironmentVariablesProvider interopEnvironmentVariablesProvider,
            IProxyEnvironmentVariablesProvider proxyEnvironmentVariablesProvider,
            IToolbarContext toolbarContext,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IToolbarVersionProvider toolbarVersionProvider,
            INetworkSpecificProvider networkSpecificProvider,
            IPandoraAvailabilityChecker mainUiTypeChecker)
        {
            _interopEnvironmentVariablesProvider = interopEnvironmentVariablesProvider;
            _toolbarContext = toolbarContext;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _toolbarVersionProvider = toolbarVersionProvider;
            _networkSpecificProvider = networkSpecificProvider;
            _mainUiTypeChecker = mainUiTypeChecker;
            _proxyEnvironmentVariablesProvider = proxyEnvironmentVariablesProvider;
        }

        /// <summary>
        /// Starts from an empty dictionary, so any interop instance id must come from the launch
        /// message or be generated by the interop stage.
        /// </summary>
        public async Task<IDictionary<string, string>> CreateEnvironmentVariables(ILaunchMessage launchMessage)
        {
            var dict = new Dictionary<string, string>();
            await PopulateEnvironmentVariables(launchMessage, dict);
            return dict;
        }

        /// <summary>
        /// Fills a caller-owned dictionary in place; keys with the same names are replaced, except
        /// NODE_OPTIONS, which is kept. Awaiting each async stage keeps the order strict, so the
        /// proxy stage runs only after interop has finished.
        /// </summary>
        public async Task PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary)
        {
            await PopulateToolbarVariables(launchMessage, environmentDictionary);
            await _interopEnvironmentVariablesProvider.PopulateEnvironmentVariables(launchMessage, environmentDictionary);
            _proxyEnvironmentVariablesProvider.PopulateEnvironmentVariables(launchMessage, environmentDictionary);
            PopulateNodeOptionsVariable(launchMessage.Launchable, environmentDictionary);
        }

        private async Task PopulateToolbarVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary)
        {
            // A missing session yields an empty login, so AUTOBAHN_USER_NAME becomes an empty
            // string and the data directory is resolved for an empty login instead of throwing
            // here. A login such as "abc" is exported as "ABC".
            var login = _toolbarContext.Session?.UserLogin ?? string.Empty;
            environmentDictionary["AUTOBAHN_USER_NAME"]                                 = login.ToUpperInvariant();
            environmentDictionary["AUTOBAHN_APP_LOG_DIR"]                               = _toolbarDirectoriesProvider.GetAppLogDirectory(launchMessage.AppKey);
            environmentDictionary["AUTOBAHN_SERVER_URL"]                                = _toolbarContext.Location.ToolbarServerUri.ToString();
            environmentDictionary["AUTOBAHN_SERVER_ENVIRONMENT_NAME"]                   = _toolbarContext.ConnectedLocation.EnvironmentNameWithoutIntExtSuffix;
            environmentDictionary["AUTOBAHN_NETWORK_SPECIFIC"] = await _networkSpecificProvider.GetNetworkSpecificSettings();
            environmentDictionary["AUTOBAHN_SERVER_REGION"]                             = _toolbarContext.ConnectedLocation.Region;
            // Boolean settings are exported as the lowercase strings "true" and "false".
            environmentDictionary["AUTOBAHN_SERVER_ENVIRONMENT_IS_INTERNAL"]            = _toolbarContext.Location.Environment.IsInternal ? "true" : "false";
            environmentDictionary["AUTOBAHN_APP_IS_LAUNCHED_BY_SECONDARY_ACCOUNT"]      = _toolbarContext.IsNgLiteInstance ? "true" : "false";
            environmentDictionary["AUTOBAHN_APP_DATA_DIR"]                              = _toolbarDirectoriesProvider.GetAppDataDirectory(login, launchMessage.AppKey);
            environmentDictionary["AUTOBAHN_URI_SCHEME_NAME"]                           = _toolbarContext.Location.Environment.UriSchemaName;
            environmentDictionary["AUTOBAHN_APP_INSTANCE_ID"]                           = launchMessage.AppInstanceId;
            environmentDictionary["AUTOBAHN_APP_KEY"]                                   = launchMessage.AppKey;
            // A null app version is exported as an empty string, never null.
            environmentDictionary["AUTOBAHN_APP_VERSION"]                               = launchMessage.AppVersion ?? String.Empty;
            environmentDictionary["LANRITIA_VERSION"]                           = _toolbarVersionProvider.Version;
            environmentDictionary["AUTOBAHN_APP_LAUNCH_REFERRER"]                       = launchMessage.Referer.ToString();
            // Inverted flag: a SAML-authenticated context exports "false", any other exports
            // "true".
            environmentDictionary["AUTOBAHN_NOT_AUTHENTICATED"]                         = _toolbarContext.AuthenticatedWithSaml ? "false" : "true";
            // The "u" format gives the universal sortable pattern yyyy-MM-dd HH:mm:ssZ; with no
            // last login time an empty string is exported.
            environmentDictionary["AUTOBAHN_APP_LAST_LOGIN_TIME"]                       = launchMessage.Launchable.LastLoginTime.HasValue ? launchMessage.Launchable.LastLoginTime.Value.ToString("u") : String.Empty;
            environmentDictionary["AUTOBAHN_APP_USER_MODEL_ID"]                         = ProcessAppUserModelIdHelper.GetCurrentProcessAppUserModelId();
            var usePandoraAsMainUi = await _mainUiTypeChecker.UsePandoraAsMainUi();
            environmentDictionary["AUTOBAHN_APP_PANDORA_IS_MAIN_UI"]                    = usePandoraAsMainUi ? "true" : "false";
            
        }

        private static void PopulateNodeOptionsVariable(ILaunchable launchable, IDictionary<string, string> environmentDictionary)
        {
            //Add an empty NODE_OPTIONS variable for Electron Apps: see [MFT-40177 : NODE_OPTIONS propagated to other processes]
            if (launchable.AppKey == "ElectronNotifier" || launchable.AppKey == "Pandora" || launchable is IElectronApp)
            {
                // The guard keeps an existing NODE_OPTIONS value and avoids the exception Add
                // throws on a duplicate key; when added, the value is null rather than an empty
                // string.
                if (!environmentDictionary.ContainsKey("NODE_OPTIONS"))
                    environmentDictionary.Add("NODE_OPTIONS", null);
            }
        }
    }
}
