// Stand-in for Common.Logging.Log4Net208's Log4NetLogger: writes Common.Logging's levels to the log4net
// logger at log4net's matching level, the calling site being the caller of Common.Logging's ILog.
using System;
using Common.Logging.Factory;
using log4net.Core;

namespace Common.Logging.Log4Net
{
    public class Log4NetLogger : AbstractLogger
    {
        private static readonly Type CallerStackBoundaryType = typeof(AbstractLogger);
        private readonly ILogger _logger;

        public Log4NetLogger(ILogger logger)
        {
            _logger = logger;
        }

        public override bool IsTraceEnabled => _logger.IsEnabledFor(Level.Trace);
        public override bool IsDebugEnabled => _logger.IsEnabledFor(Level.Debug);
        public override bool IsInfoEnabled => _logger.IsEnabledFor(Level.Info);
        public override bool IsWarnEnabled => _logger.IsEnabledFor(Level.Warn);
        public override bool IsErrorEnabled => _logger.IsEnabledFor(Level.Error);
        public override bool IsFatalEnabled => _logger.IsEnabledFor(Level.Fatal);

        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            _logger.Log(CallerStackBoundaryType, ToLevel(level), message, exception);
        }

        private static Level ToLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.All:
                    return Level.All;
                case LogLevel.Trace:
                    return Level.Trace;
                case LogLevel.Debug:
                    return Level.Debug;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.Warn:
                    return Level.Warn;
                case LogLevel.Error:
                    return Level.Error;
                case LogLevel.Fatal:
                    return Level.Fatal;
                default:
                    return Level.Off;
            }
        }
    }
}
