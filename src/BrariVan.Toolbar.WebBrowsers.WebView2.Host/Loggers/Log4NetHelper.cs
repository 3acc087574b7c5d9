/*
 * Attaches a file sink to a named log4net logger: events at DEBUG and above go through an
 * asynchronous forwarding appender into a size-rolled file. Additivity is off, so these events are
 * not also passed to ancestor loggers' appenders.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Log4Net.Async;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal static class Log4NetHelper
    {
        public static void SetupFileLogger(string loggerName, string fileName)
        {
            var logger = (Logger)LogManager.GetLogger(loggerName).Logger;
            logger.Level = logger.Hierarchy.LevelMap["DEBUG"];
            logger.Additivity = false;
            // The GUID keeps appender names distinct; each call adds one more appender to the
            // logger.
            var fileAppender = CreateAsyncAppender(CreateFileAppender(Guid.NewGuid().ToString(), fileName));
            logger.AddAppender(fileAppender);
        }

        private static IAppender CreateAsyncAppender(IAppender fileAppender)
        {
            var asyncForwardingAppender = new AsyncForwardingAppender();

            // Partial fix captures the event's volatile data before queuing, since the file write
            // happens later on another thread.
            asyncForwardingAppender.Fix = FixFlags.Partial;

            asyncForwardingAppender.AddAppender(fileAppender);
            asyncForwardingAppender.ActivateOptions();
            return asyncForwardingAppender;
        }

        private static IAppender CreateFileAppender(string name, string fileName)
        {
            var rollingFileAppender = new RollingFileAppender();
            rollingFileAppender.Name = name;
            rollingFileAppender.File = fileName;
            rollingFileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
            rollingFileAppender.ImmediateFlush = true;
            rollingFileAppender.AppendToFile = true;
            // Rolls at 2MB and keeps five backups, so one log takes about 12MB at most.
            rollingFileAppender.MaximumFileSize = "2MB";
            rollingFileAppender.PreserveLogFileNameExtension = true;
            rollingFileAppender.CountDirection = 1; // Names are in style like file.log, file.1.log, file.2.log
            rollingFileAppender.MaxSizeRollBackups = 5;
            rollingFileAppender.StaticLogFileName = true;
            // The exclusive lock keeps the file open for the appender's lifetime, so other
            // processes cannot write to it.
            rollingFileAppender.LockingModel = new FileAppender.ExclusiveLock();
            var layout = new PatternLayout { ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss.fff} %-5level %message%newline" };
            layout.ActivateOptions();
            rollingFileAppender.Layout = layout;
            rollingFileAppender.ActivateOptions();

            return rollingFileAppender;
        }
    }
}
