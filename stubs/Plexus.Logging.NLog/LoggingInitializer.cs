// Stand-in for the maker's Plexus.Logging.NLog library: while alive, Plexus loggers write to NLog.
using System;

namespace Plexus.Logging.NLog
{
    public sealed class LoggingInitializer : IDisposable
    {
        public LoggingInitializer()
        {
            LogManager.LoggerFactory = new NLogLoggerFactory();
        }

        public void Dispose()
        {
            LogManager.LoggerFactory = NoopLoggerFactory.Instance;
            global::NLog.LogManager.Flush();
        }

        private sealed class NLogLoggerFactory : ILoggerFactory
        {
            public ILogger GetLogger(string name) => new NLogLogger(global::NLog.LogManager.GetLogger(name));
        }

        private sealed class NLogLogger : ILogger
        {
            private readonly global::NLog.Logger _log;
            public NLogLogger(global::NLog.Logger log) { _log = log; }
            public void Trace(string message) => _log.Trace(message);
            public void Trace(string format, params object[] args) => _log.Trace(format, args);
            public void Debug(string message) => _log.Debug(message);
            public void Debug(string format, params object[] args) => _log.Debug(format, args);
            public void Info(string message) => _log.Info(message);
            public void Info(string format, params object[] args) => _log.Info(format, args);
            public void Warn(string message) => _log.Warn(message);
            public void Warn(string format, params object[] args) => _log.Warn(format, args);
            public void Warn(Exception exception, string message) => _log.Warn(exception, message);
            public void Warn(Exception exception, string format, params object[] args) => _log.Warn(exception, format, args);
            public void Error(string message) => _log.Error(message);
            public void Error(string format, params object[] args) => _log.Error(format, args);
            public void Error(Exception exception, string message) => _log.Error(exception, message);
            public void Error(Exception exception, string format, params object[] args) => _log.Error(exception, format, args);
        }
    }
}
