/*
 * String keys for the command-line parameters the WebView2 host reads: log directory, toolbar
 * environment and location, internal and network-specific flags, a callback URL, and the child
 * process type.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    public static class CommandLineParameters
    {
        public const string LogDirectory = "abprof.log_dir";
        public const string ToolbarEnvironment = "toolbar.environment";
        public const string ToolbarLocation = "toolbar.location";
        public const string ToolbarIsInternal = "toolbar.isInternal";
        public const string ToolbarNetworkSpecific = "toolbar.networkspecific";
        public const string ChromiumHostCallbackUrl = "toolbar.chromiumhost.callback";
        public const string ChromiumChildProcessType = "type";
    }
}
