/*
 * Exception handling strategy that logs each exception at error level under the message "Log and
 * rethrow" and returns false from ProcessException, the opposite of the suppressing logging
 * strategy.
 */
using Common.Logging;

namespace GarlaTro.Application.Error
{
    public sealed class LogRethrowExceptionHandlingStrategy : BaseExceptionHandlingStrategy
    {
        private readonly ILog _logger;

        public LogRethrowExceptionHandlingStrategy()
            : this(LogManager.GetLogger<LogRethrowExceptionHandlingStrategy>())
        {
        }

        public LogRethrowExceptionHandlingStrategy(ILog logger)
        {
            _logger = logger;
        }

        protected override bool ProcessException(System.Exception exception)
        {
            _logger.Error("Log and rethrow", exception);
            return false;
        }
    }
}
