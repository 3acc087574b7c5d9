// Stand-in for the Plexus library's logging abstraction (Plexus.ILogger, ILoggerFactory,
// NoopLoggerFactory, LogManager). Plexus.Logging.NLog's LoggingInitializer sets the factory.
using System;

namespace Plexus
{
    public interface ILogger
    {
        void Trace(string message);
        void Trace(string format, params object[] args);
        void Debug(string message);
        void Debug(string format, params object[] args);
        void Info(string message);
        void Info(string format, params object[] args);
        void Warn(string message);
        void Warn(string format, params object[] args);
        void Warn(Exception exception, string message);
        void Warn(Exception exception, string format, params object[] args);
        void Error(string message);
        void Error(string format, params object[] args);
        void Error(Exception exception, string message);
        void Error(Exception exception, string format, params object[] args);
    }

    // The library's logging calls in static form (global::Plexus.LoggerExtensions.Debug(Log, ...)), as 093's
    // AppManagementServiceImpl makes them; they hand on to the logger.
    public static class LoggerExtensions
    {
        public static void Debug(this ILogger logger, string message) => logger.Debug(message);
        public static void Info(this ILogger logger, string message) => logger.Info(message);
    }

    public interface ILoggerFactory
    {
        ILogger GetLogger(string name);
    }

    public sealed class NoopLoggerFactory : ILoggerFactory
    {
        public static readonly NoopLoggerFactory Instance = new NoopLoggerFactory();

        public ILogger GetLogger(string name) => NoopLogger.Instance;

        private sealed class NoopLogger : ILogger
        {
            public static readonly NoopLogger Instance = new NoopLogger();
            public void Trace(string message) { }
            public void Trace(string format, params object[] args) { }
            public void Debug(string message) { }
            public void Debug(string format, params object[] args) { }
            public void Info(string message) { }
            public void Info(string format, params object[] args) { }
            public void Warn(string message) { }
            public void Warn(string format, params object[] args) { }
            public void Warn(Exception exception, string message) { }
            public void Warn(Exception exception, string format, params object[] args) { }
            public void Error(string message) { }
            public void Error(string format, params object[] args) { }
            public void Error(Exception exception, string message) { }
            public void Error(Exception exception, string format, params object[] args) { }
        }
    }

    /// <summary>Loggers hand on to the factory set at the time of each call, so loggers taken in
    /// static fields before logging is set up still log once it is.</summary>
    public static class LogManager
    {
        private static volatile ILoggerFactory _factory = NoopLoggerFactory.Instance;

        public static ILoggerFactory LoggerFactory
        {
            get => _factory;
            set => _factory = value ?? NoopLoggerFactory.Instance;
        }

        public static ILogger GetLogger<T>() => GetLogger(typeof(T).FullName);

        public static ILogger GetLogger(string name) => new DeferredLogger(name);

        private sealed class DeferredLogger : ILogger
        {
            private readonly string _name;
            public DeferredLogger(string name) { _name = name; }
            private ILogger Target => _factory.GetLogger(_name);
            public void Trace(string message) => Target.Trace(message);
            public void Trace(string format, params object[] args) => Target.Trace(format, args);
            public void Debug(string message) => Target.Debug(message);
            public void Debug(string format, params object[] args) => Target.Debug(format, args);
            public void Info(string message) => Target.Info(message);
            public void Info(string format, params object[] args) => Target.Info(format, args);
            public void Warn(string message) => Target.Warn(message);
            public void Warn(string format, params object[] args) => Target.Warn(format, args);
            public void Warn(Exception exception, string message) => Target.Warn(exception, message);
            public void Warn(Exception exception, string format, params object[] args) => Target.Warn(exception, format, args);
            public void Error(string message) => Target.Error(message);
            public void Error(string format, params object[] args) => Target.Error(format, args);
            public void Error(Exception exception, string message) => Target.Error(exception, message);
            public void Error(Exception exception, string format, params object[] args) => Target.Error(exception, format, args);
        }
    }
}
