/*
 * Writes browser console messages into per-folder log files through Common.Logging. The registry
 * maps a browser id or a URL to a folder. Messages keyed by browser id go to Console.log in that
 * folder, and URL-keyed messages go to SharedConsole.log. Each distinct file path gets one logger,
 * cached in a static dictionary of Lazy values. When GetOrAdd races, only the stored Lazy is
 * evaluated, so the file logger is set up once per path. The private Log overload maps each
 * LogDataLevel to the matching logger call.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal class WebView2ConsoleLogger : IWebView2ConsoleLogger
    {
        private static readonly ILog Logger = LogManager.GetLogger<WebView2ConsoleLogger>();
        /// <summary>
        /// The cache is static, so loggers are shared by all instances, and this class never
        /// removes an entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<ILog>> Loggers = new ConcurrentDictionary<string, Lazy<ILog>>();

        private readonly IConsoleLoggerRegistry _loggerRegistry;

        public WebView2ConsoleLogger(IConsoleLoggerRegistry loggerRegistry)
        {
            _loggerRegistry = loggerRegistry;
        }

        public void Log(int browserId, string message, string source, int line, LogDataLevel logLevel)
        {
            var logFolderPath = _loggerRegistry.GetLogFolder(browserId);
            var logFilePath = Path.Combine(logFolderPath, "Console.log");
            var loggerLazy = Loggers.GetOrAdd(logFilePath, CreateLazyLogger);
            var logMessage = string.Format("[{0}] '{1}' in '{2}'", browserId, message, source) + (line > 0 ? string.Format(", line {0}", line) : string.Empty);

            Log(loggerLazy.Value, logMessage, logLevel);
        }

        public void Log(string url, string message, LogDataLevel logLevel)
        {
            var logFolderPath = _loggerRegistry.GetLogFolder(url);
            var logFilePath = Path.Combine(logFolderPath, "SharedConsole.log");
            var loggerLazy = Loggers.GetOrAdd(logFilePath, CreateLazyLogger);
            // There is no browser id or line number here, only the quoted message and the quoted
            // URL it came from.
            var logMessage = "'" + message + "' in '" + url + "'";

            Log(loggerLazy.Value, logMessage, logLevel);
        }

        private void Log(ILog logger, string logMessage, LogDataLevel logLevel)
        {
            switch (logLevel)
            {
                case LogDataLevel.DEBUG:
                    logger.Debug(logMessage);
                    break;
                case LogDataLevel.INFO:
                    logger.Info(logMessage);
                    break;
                case LogDataLevel.WARN:
                    logger.Warn(logMessage);
                    break;
                case LogDataLevel.ERROR:
                    logger.Error(logMessage);
                    break;
                // Unrecognised levels are still recorded: an error entry names the bad value, and
                // the message itself follows at Info.
                default:
                    logger.Error(string.Format("Unknown {0}={1} for the message below", nameof(logLevel), logLevel));
                    logger.Info(logMessage);
                    break;
            }
        }

        private Lazy<ILog> CreateLazyLogger(string filePath)
        {
            return new Lazy<ILog>(()=>CreateLogger(filePath));
        }

        private ILog CreateLogger(string filePath)
        {
            Logger.Info("Creating logger for '" + filePath + "'");
            // A random GUID name gives each file a logger that no other name resolves to.
            // Log4NetHelper then attaches file output for that path to the name.
            var loggerName = Guid.NewGuid().ToString();
            var loggerResult = LogManager.GetLogger(loggerName);

            Log4NetHelper.SetupFileLogger(loggerName, filePath);
            return loggerResult;
        }
    }
}
