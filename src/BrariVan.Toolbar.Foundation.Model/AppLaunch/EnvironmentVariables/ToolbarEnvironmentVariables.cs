/*
 * Holds environment variable names as constants. With no access modifier the class is internal, so
 * it is not visible outside its assembly. Every member except ToolbarVersion and
 * UsePandoraAsMainUi shares its name with a member of CommandLineParameters, while the string
 * values differ, so check both classes when renaming a member or adding a setting.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    static class ToolbarEnvironmentVariables
    {
        public const string Login = "AUTOBAHN_USER_NAME";
        public const string LogDirectory = "AUTOBAHN_APP_LOG_DIR";
        public const string ToolbarUrl = "AUTOBAHN_SERVER_URL";
        public const string ToolbarEnvironment = "AUTOBAHN_SERVER_ENVIRONMENT_NAME";
        public const string ToolbarIsInternal = "AUTOBAHN_SERVER_ENVIRONMENT_IS_INTERNAL";
        public const string ToolbarLocation = "AUTOBAHN_SERVER_REGION";
        public const string ToolbarIsSecondaryAccount = "AUTOBAHN_APP_IS_LAUNCHED_BY_SECONDARY_ACCOUNT";
        public const string ToolbarApplicationData = "AUTOBAHN_APP_DATA_DIR";
        public const string ToolbarUriSchemaName = "AUTOBAHN_URI_SCHEME_NAME";
        public const string ToolbarAppKeyName = "AUTOBAHN_APP_KEY";
        public const string ToolbarAppVersion = "AUTOBAHN_APP_VERSION";
        public const string ToolbarLaunchReferrer = "AUTOBAHN_APP_LAUNCH_REFERRER";
        public const string ToolbarAppInstanceId = "AUTOBAHN_APP_INSTANCE_ID";

        public const string NoSaml = "AUTOBAHN_NOT_AUTHENTICATED";
        public const string LastLogin = "AUTOBAHN_APP_LAST_LOGIN_TIME";
        public const string ProxyType = "AUTOBAHN_PROXY_TYPE";
        public const string ProxyAddress = "AUTOBAHN_PROXY_ADDRESS";
        public const string ProxyCredentialName = "AUTOBAHN_PROXY_USER_NAME";
        public const string ProxyCredentialDomain = "AUTOBAHN_PROXY_USER_DOMAIN";
        public const string ProxyCredentialPassword = "AUTOBAHN_PROXY_USER_PASSWORD";
        /// <summary>
        /// ToolbarVersion and UsePandoraAsMainUi have no counterpart in CommandLineParameters.
        /// ToolbarVersion's value also uses a prefix different from every other value here.
        /// </summary>
        public const string ToolbarVersion = "LANRITIA_VERSION";
        public const string UsePandoraAsMainUi = "AUTOBAHN_APP_PANDORA_IS_MAIN_UI";
        public const string ToolbarNetworkSpecific = "AUTOBAHN_NETWORK_SPECIFIC";
    }
}
