/*
 * Maps browser ids and SharedWorker URLs to the folders their console logs go to. When no folder
 * is set, it falls back to the directory provider's WebView2 log folder. Both maps are static, so
 * registrations are shared by every instance, while the fallback folder comes from the instance
 * that was asked. A lookup that falls back stores the default, so later lookups skip the warning.
 */
using System.Collections.Concurrent;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal class ConsoleLoggerRegistry: IConsoleLoggerRegistry
    {
        private static readonly ILog Log = LogManager.GetLogger<ConsoleLoggerRegistry>();

        private static readonly ConcurrentDictionary<int, string> BrowserIdToLogFolderMap =
            new ConcurrentDictionary<int, string>();

        private static readonly ConcurrentDictionary<string, string> UrlToLogFolderMap =
            new ConcurrentDictionary<string, string>();

        private readonly IWebView2DirectoriesProvider _directoriesProvider;

        public ConsoleLoggerRegistry(IWebView2DirectoriesProvider directoriesProvider)
        {
            _directoriesProvider = directoriesProvider;
        }

        public void RegisterBrowser(int browserId, string logFolder)
        {
            Log.Info($"Register browser {browserId}, logFolder={logFolder}");
            // The indexer overwrites, so a real folder replaces a default that GetLogFolder cached
            // earlier.
            BrowserIdToLogFolderMap[browserId] = logFolder;
        }

        public void RegisterSharedWorker(string url, int browserId)
        {
            Log.Info($"Register SharedWorker for url '{url}', browserId={browserId}");

            // We do not want to overwrite a path for the given url if was already declared
            // This could occur if SharedWorker caught the url itself (earlier than the browser created with correct log path)
            // Also for Js proxy registration it could be defined with poor log folder
            UrlToLogFolderMap.GetOrAdd(url, _ => GetLogFolder(browserId));
        }

        public string GetLogFolder(int browserId)
        {
            string logFolder = null;
            BrowserIdToLogFolderMap.TryGetValue(browserId, out logFolder);

            // Empty or whitespace entries count as missing and are replaced by the default.
            if (string.IsNullOrWhiteSpace(logFolder))
            {
                Log.Warn($"Log folder for browser {browserId} not specified - using default");
                logFolder = _directoriesProvider.WebView2LogDirectory;
                BrowserIdToLogFolderMap[browserId] = logFolder;
            }

            return logFolder;
        }

        public string GetLogFolder(string url)
        {
            string logFolder = null;
            UrlToLogFolderMap.TryGetValue(url, out logFolder);

            // Same rule as the browser lookup; a null url makes the dictionary lookup throw.
            if (string.IsNullOrWhiteSpace(logFolder))
            {
                Log.Warn($"Log folder for SharedWorker url '{url}' not specified - using default");
                logFolder = _directoriesProvider.WebView2LogDirectory;
                UrlToLogFolderMap[url] = logFolder;
            }

            return logFolder;
        }
    }
}
