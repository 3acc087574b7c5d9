using BrariVan.Common;
using BrariVan.Shell.Contracts;

namespace GarlaTro.Infrastructure.Contracts.Settings
{
    /// <summary>
    /// Provides well known argument in command line.
    /// </summary>
    public static class WellKnownArguments
    {
        /// <summary>
        /// Provides well know application logging directory.
        /// </summary>
        public static readonly string LogDirectoryParameter = "abprof.log_dir";

        /// <summary>
        /// Provides well known application data directory.
        /// </summary>
        public static readonly string AppDataDirectoryParameter = "toolbar.appDataDirectory";

        /// <summary>
        /// Argument name for the download URL.
        /// </summary>
        public static readonly string DownloadUrlParam = "abprof.download_url";

        /// <summary>
        /// This "abprof" password argument is separate from the toolbar proxy password below.
        /// </summary>
        public static readonly string ProxyPassword = "abprof.proxyPassword";

        /// <summary>
        /// ToolBox proxy password argument name
        /// </summary>
        public static readonly string ToolbarProxyPassword = "toolbar.proxy.credential.password";
    }
}
